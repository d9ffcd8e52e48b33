/*
 * Gives a cloned graphical layout matcher family the next free serial number in the destination
 * product. It does this by scanning the product's existing matchers for the largest serial number.
 */
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelsRepository.BasicData.DwgViewTemplate;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Galmeria.ModelsRepository.Products;
using Prisarix.Extensions;

namespace Galmeria.ServerUtils.ClonedFamilyModifiers
{
    /// <summary>
    /// The instance lives for one request within the application lifetime scope tagged here.
    /// </summary>
    [InstancePerRequest(typeof(IApplicationLifetimeTag))]
    internal sealed class ClonedGraphicalLayoutMatcherFamilyModifier : ClonedFamilyModifier<IDwgViewTemplateGraphicalLayoutMatcher>
	{
        protected override void ModifyClonedFamily(PredefinedFamily<IDwgViewTemplateGraphicalLayoutMatcher> clonedFamily, IProduct destinationProduct)
        {
            Guard.ThrowIf.Argument.IsNull(destinationProduct);

            // The serial number is computed from the destination product before it is written to
            // the clone's editable facade.
            clonedFamily.EditableFacade().SetProperty(f => f.SerialNumberInViewTemplate, GetNextSerialNumber(destinationProduct));
        }

        /// <summary>
        /// Returns the largest SerialNumberInViewTemplate among the product's matchers plus one.
        /// For serials 0, 2 and 5 it returns 6. With no matchers, the default of -1 yields 0.
        /// </summary>
        private int GetNextSerialNumber(IProduct destinationProduct)
        {
            return destinationProduct
                .GetPredefinedFacades<IDwgViewTemplateGraphicalLayoutMatcher>()
                .MaxOrDefault(layoutMatcher => layoutMatcher.SerialNumberInViewTemplate, -1)
                + 1;
        }
    }
}
