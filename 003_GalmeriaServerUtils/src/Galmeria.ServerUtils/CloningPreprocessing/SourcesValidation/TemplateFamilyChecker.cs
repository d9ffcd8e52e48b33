/*
 * Allows a family to be cloned into a product only when the product holds a template family and
 * the family's type is assignable to one of four allowed types. The product check runs first. A
 * product without a template family therefore refuses every family with the same message, whatever
 * that family is.
 */
namespace Galmeria.ServerUtils.CloningPreprocessing.SourcesValidation;

using System.Linq;
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelsRepository;
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.BasicData.DwgViewTemplate;
using Galmeria.ModelsRepository.BasicData.Leaders;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.Products;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Galmeria.ServerUtils.Resources;
using Prisarix.Collections.WriteProtected.Constant.List;

/// <summary>
/// Проверяет возможность клонирования семейства-шаблона
/// </summary>
[InstancePerRequest(typeof(IProjectLifetimeTag))]
internal sealed class TemplateFamilyChecker : IFamilyCloningValidator
{
    /// <summary>
    /// Looks up the destination's ITemplateProduct predefined family. More than one match makes
    /// SingleOrDefault throw; no match yields the default value, whose IsValid determines the
    /// result.
    /// </summary>
    private static bool TryGetTemplateProduct(
        IReadOnlyProduct destinationProduct,
        out ReadOnlyProductPredefinedFamily<ITemplateProduct> templateProduct)
    {
        templateProduct = destinationProduct
            .GetPredefinedFamilies<ITemplateProduct>()
            .SingleOrDefault();

        return templateProduct.IsValid;
    }

    /// <summary>
    /// These are the types a cloned family's type may derive from or implement; matching any one of
    /// them is enough.
    /// </summary>
    private readonly ConstantList<System.Type> _allowedFamilies = ConstantList.Create(
        typeof(IGraphicSymbol),
        typeof(ILeaderBase),
        typeof(ITemplateLeaderReference),
        typeof(IDwgViewTemplateFilteringFamily));

    /// <inheritdoc />
    public bool CanCloneFamily(
        IReadOnlyProduct destinationProduct,
        ViewsCloningContext viewCloningContext,
        IReadOnlyPredefinedFamily newFamily,
        IRepositoryReadAccess connection,
        ICloneableObjectChecker cloneableObjectChecker,
        out string? errorDescription)
    {
        // Only whether a template family exists matters here; the found value itself is discarded.
        if (!TryGetTemplateProduct(destinationProduct, out _))
        {
            errorDescription = Strings.DrawingIsNotQualifiedToInsertFamilies;
            return false;
        }

        // Example: a family whose type implements ILeaderBase matches the second entry and is
        // accepted. A family matching none of the four types gets a message naming it.
        var isFamilyAllowed = _allowedFamilies.Any(allowedFamily => newFamily.FamilyDescription.FamilyType.IsAssignableTo(allowedFamily));
        errorDescription = isFamilyAllowed ? null : Strings.FamilyNotSupportedByTemplate(newFamily.FamilyDescription.Name);
        return isFamilyAllowed;
    }
}
