/*
 * Pairs instance values to clone with the repository object that cloning them depends on.
 */
using Galmeria.ModelsRepository.Cloning;
using Galmeria.ModelsRepository.Objects;

namespace Galmeria.ServerUtils.CloningPreprocessing.AdditionalSources
{
    internal readonly record struct AdditionalInstanceValues(InstanceValuesToClone InstanceValuesToClone, IReadOnlyRepositoryObject CloneDependency);
}
