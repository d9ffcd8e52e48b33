/*
 * Holds the outcome of preprocessing: the repository objects to clone with their transformations,
 * and the instance values to clone.
 */
using Galmeria.ModelsRepository.Cloning;
using Galmeria.ServerUtils.Cloning;
using Prisarix.Collections.WriteProtected.Constant.List;

namespace Galmeria.ServerUtils.CloningPreprocessing;

internal readonly record struct ClonePreprocessingResult(
    ConstantList<CloneSourceWithTransformation> CloneableObjects,
    ConstantList<InstanceValuesToClone> CloneableInstanceValues);
