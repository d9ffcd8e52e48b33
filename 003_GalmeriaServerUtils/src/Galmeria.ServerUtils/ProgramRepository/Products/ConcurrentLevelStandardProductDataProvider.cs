/*
 * Closes the generic standard product data provider over ILevel as a per-project-scope type,
 * adding no members.
 */
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelsRepository.BasicData.Levels;

namespace Galmeria.ServerUtils.ProgramRepository.Products;

[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
internal sealed class ConcurrentLevelStandardProductDataProvider : ConcurrentSpecificStandardProductDataProvider<ILevel>
{
}
