/*
 * Checks whether a predefined leader family may be cloned, and lets every other family pass. A
 * leader requires the source and destination views to be the same. It also requires the top-level
 * product instance it is bound to to exist in the repository. Only for families made by template
 * must that bound instance also be cloneable. Each refusal returns false with a message naming the
 * family.
 */
namespace Galmeria.ServerUtils.CloningPreprocessing.SourcesValidation;

using System;
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelsRepository;
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.BasicData.Leaders;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.Products;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Galmeria.ServerUtils.Resources;
using Guard;

/// <summary>
/// Проверяет возможность клонирования выноски
/// </summary>
[InstancePerRequest(typeof(IProjectLifetimeTag))]
internal sealed class LeaderFamilyChecker : IFamilyCloningValidator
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
        ThrowIf.Argument.IsNull(viewCloningContext);
        ThrowIf.Argument.IsNull(newFamily);
        ThrowIf.Argument.IsNull(connection);
        ThrowIf.Argument.IsNull(cloneableObjectChecker);

        // Families whose type is not assignable to ILeaderBase are outside this check and pass
        // with no message.
        if (!newFamily.FamilyDescription.FamilyType.IsAssignableTo(typeof(ILeaderBase)))
        {
            errorDescription = null;
            return true;
        }

        // Only ViewsAreSame lets the check continue. The two known refusal states return messages,
        // and any other value throws. Placing the default label before the last case does not
        // change matching in C#.
        switch (viewCloningContext.ViewsStatus)
        {
            case ViewsCloningContextStatus.ViewsAreNotAvailable:
                errorDescription = Strings.ViewInfoIsNotAvailable(newFamily.FamilyDescription.Name);
                return false;
            case ViewsCloningContextStatus.ViewsAreNotSame:
                errorDescription = Strings.ViewFamilyCannotBeClonedToAnotherView(newFamily.FamilyDescription.Name);
                return false;
            default:
                var exceptionMessage = $"Unexpected result returned from {nameof(viewCloningContext.ViewsStatus)}";
                throw new ArgumentOutOfRangeException(nameof(viewCloningContext), exceptionMessage);
            case ViewsCloningContextStatus.ViewsAreSame:
                break;
        }

        // The bound id is reduced to its top instance id; that top instance must exist in the
        // connection and, below, be cloneable.
        var topInstanceId = newFamily
            .As<ILeaderBase>()
            .IdOfBoundProductInstance
            .GetTopInstanceId();

        // A bound instance missing from the connection refuses the clone before the template check
        // is reached.
        if (!connection.TryGetProductInstance(topInstanceId, out var boundInstance))
        {
            errorDescription = Strings.BoundInstanceIsNotAvailable(newFamily.FamilyDescription.Name);
            return false;
        }

        // A leader not made by template passes as soon as its bound instance exists; the
        // cloneability check below applies only to template-made families.
        if (!FamilyByTemplateIdProvider.IsFamilyByTemplate(newFamily.Id))
        {
            errorDescription = null;
            return true;
        }

        if (!cloneableObjectChecker.CanBeCloned(boundInstance))
        {
            errorDescription = Strings.BoundInstanceIsNotCloned(newFamily.FamilyDescription.Name);
            return false;
        }

        errorDescription = null;
        return true;
    }
}
