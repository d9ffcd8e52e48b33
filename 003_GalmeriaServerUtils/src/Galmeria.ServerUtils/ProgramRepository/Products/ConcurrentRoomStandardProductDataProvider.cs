/*
 * Closes the generic standard product data provider over IRoom as a per-project-scope type, with
 * no members.
 */
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelsRepository.BasicData;

namespace Galmeria.ServerUtils.ProgramRepository.Products;

[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
internal sealed class ConcurrentRoomStandardProductDataProvider : ConcurrentSpecificStandardProductDataProvider<IRoom>
{
}
