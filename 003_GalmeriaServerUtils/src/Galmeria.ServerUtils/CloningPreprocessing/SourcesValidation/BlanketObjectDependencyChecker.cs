/*
 * Decides whether a family may be cloned and gives a reason in errorDescription when it may not.
 * Families whose type is not assignable to IBlanketObject pass at once. A blanket object passes
 * only when the source and destination views are the same, and the product instance it is bound to
 * exists on the connection. That instance must also be cloneable according to the passed-in
 * checker, and the family must not be a family by template. A false result from that last check
 * leaves errorDescription null.
 */
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.Extensions;
using Galmeria.ModelsRepository.Products;
using Galmeria.ModelsRepository.PredefinedFamilies.Extensions;
using Galmeria.ServerUtils.Resources;

namespace Galmeria.ServerUtils.CloningPreprocessing.SourcesValidation;

/// <summary>
/// Выполняет проверки, выполняемые перед клонированием объекта типа <see cref="IBlanketObject"/>.
/// </summary>
[InstancePerRequest(typeof(IProjectLifetimeTag))]
internal sealed class BlanketObjectDependencyChecker
    : IFamilyCloningValidator
{
    /// <inheritdoc cref="IFamilyCloningValidator.CanCloneFamily"/>
    public bool CanCloneFamily(
        ModelsRepository.Products.IReadOnlyProduct destinationProduct,
        ViewsCloningContext viewCloningContext,
        ModelsRepository.PredefinedFamilies.IReadOnlyPredefinedFamily newFamily,
        IRepositoryReadAccess connection,
        ICloneableObjectChecker cloneableObjectChecker,
        out string? errorDescription)
    {
        Guard.ThrowIf.Argument.IsNull(viewCloningContext);
        Guard.ThrowIf.Argument.IsNull(newFamily);
        Guard.ThrowIf.Argument.IsNull(connection);
        Guard.ThrowIf.Argument.IsNull(cloneableObjectChecker);
        // Set first, so every successful return leaves it null.
        errorDescription = null;

        if (!newFamily.FamilyDescription.FamilyType.IsAssignableTo(typeof(IBlanketObject)))
        {
            return true;
        }

        // The status was computed once when the views context was constructed, so this reads a
        // fixed value.
        switch (viewCloningContext.ViewsStatus)
        {
            case ViewsCloningContextStatus.ViewsAreNotAvailable:
                errorDescription = Strings.ViewInfoIsNotAvailable(newFamily.FamilyDescription.Name);
                return false;
            case ViewsCloningContextStatus.ViewsAreNotSame:
                errorDescription = Strings.ViewFamilyCannotBeClonedToAnotherView(newFamily.FamilyDescription.Name);
                return false;
            case ViewsCloningContextStatus.ViewsAreSame:
                break;
            // Any value outside the three known statuses throws instead of passing the check.
            default:
                throw new ArgumentOutOfRangeException(
                    nameof(viewCloningContext),
                    @"Unexpected result returned from ViewsStatus");
        }

        ModelsRepository.BasicData.IBlanketObject blanketObject = newFamily.As<IBlanketObject>();
        // The bound instance is looked up by the top instance id derived from the blanket object's
        // HiddenObjectId.
        if (!connection.TryGetProductInstance(
                blanketObject.HiddenObjectId.GetTopInstanceId(),
                out IReadOnlyProductInstance? boundInstance))
        {
            errorDescription = Strings.BoundInstanceIsNotAvailable(newFamily.FamilyDescription.Name);
            return false;
        }

        // The bound instance must itself pass the checker, so whether this family can be cloned
        // depends on what else is in the clone set.
        if (!cloneableObjectChecker.CanBeCloned(boundInstance))
        {
            errorDescription = Strings.BoundInstanceIsNotCloned(newFamily.FamilyDescription.Name);
            return false;
        }

        return !FamilyByTemplateIdProvider.IsFamilyByTemplate(newFamily.Id);
    }
}
