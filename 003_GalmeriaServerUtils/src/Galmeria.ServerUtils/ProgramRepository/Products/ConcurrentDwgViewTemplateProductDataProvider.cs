/*
 * Closes the generic standard product data provider over IDwgViewTemplate as a per-project-scope
 * type, adding no members.
 */
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelsRepository.BasicData.DwgViewTemplate;

namespace Galmeria.ServerUtils.ProgramRepository.Products;

[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
internal sealed class ConcurrentDwgViewTemplateProductDataProvider : ConcurrentSpecificStandardProductDataProvider<IDwgViewTemplate>
{

}
