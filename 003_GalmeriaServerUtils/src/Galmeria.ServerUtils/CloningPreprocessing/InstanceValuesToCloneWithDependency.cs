/*
 * Pairs a set of instance values to clone with the repository object they depend on.
 */
using Galmeria.ModelsRepository.Cloning;
using Galmeria.ModelsRepository.Objects;

namespace Galmeria.ServerUtils.CloningPreprocessing;

internal readonly record struct InstanceValuesToCloneWithDependency(
    InstanceValuesToClone Values,
    IReadOnlyRepositoryObject Dependency);
