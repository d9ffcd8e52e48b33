/*
 * Pairs a clone source and its transformation with the repository object the clone depends on.
 */
using Galmeria.ModelsRepository.Objects;
using Galmeria.ServerUtils.Cloning;

namespace Galmeria.ServerUtils.CloningPreprocessing.AdditionalSources
{
    internal readonly record struct AdditionalCloneSource(CloneSourceWithTransformation Source, IReadOnlyRepositoryObject CloneDependency);
}
