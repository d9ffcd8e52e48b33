/*
 * Refuses to clone a predefined family marked as single when the destination product already
 * contains families with the same description; every other family passes.
 */
namespace Galmeria.ServerUtils.CloningPreprocessing.SourcesValidation;

using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelsRepository;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.Products;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Galmeria.ServerUtils.Resources;
using Guard;

/// <summary>
/// Проверяет возможность добавления единственного семейства
/// </summary>
[InstancePerRequest(typeof(IProjectLifetimeTag))]
internal sealed class SingleFamilyChecker : IFamilyCloningValidator
{
    /// <inheritdoc />
    public bool CanCloneFamily(
        IReadOnlyProduct destinationProduct,
        ViewsCloningContext viewCloningContext,
        IReadOnlyPredefinedFamily newFamily,
        IRepositoryReadAccess connection,
        ICloneableObjectChecker cloneableObjectChecker,
        out string? errorDescription)
    {
        ThrowIf.Argument.IsNull(destinationProduct);
        ThrowIf.Argument.IsNull(newFamily);

        // Example: a single-family description already present in the destination gives false with
        // a message naming it. The same description not yet present, or a description not marked
        // single, gives true.
        var description = newFamily.PredefinedFamilyDescription;
        if (description.IsSingleFamily && destinationProduct.ContainsFamilies(description))
        {
            errorDescription = Strings.SingleFamilyIsNotCloned(description.Name);
            return false;
        }

        errorDescription = null;
        return true;
    }
}
