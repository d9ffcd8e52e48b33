/*
 * Supplies the extra clone source for a blanket object family. A source is produced only when
 * three checks pass: the family's hidden object resolves to a top product instance, the family
 * belongs to the destination view, and its id marks it as a blanket object template. That one
 * source clones the family with the given transformation, carries the destination view's instance
 * values for it and depends on that product instance. Every other case yields an empty sequence.
 */
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.Connection.Specializations;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.Families;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Galmeria.ServerUtils.Cloning;
using Prisarix.Common.ValueObjects.Common;

namespace Galmeria.ServerUtils.CloningPreprocessing.AdditionalSources;

[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
internal sealed class ConcurrentAdditionalCloneSourcesForBlanketObjectProvider
    : IConcurrentAdditionalCloneSourcesForPredefinedFamilyProvider
{
    public Type FamilyBaseType => typeof(IBlanketObject);

    public IEnumerable<AdditionalCloneSource> Provide(
        IReadOnlyPredefinedFamily family,
        ViewFamilyCloningContext viewFamilyCloningContext,
        TransformationMatrix transformBy,
        IRepositoryReadAccess connection
    )
    {
        Guard.ThrowIf.Argument.IsNull(family, nameof(family));
        Guard.ThrowIf.Argument.IsNull(viewFamilyCloningContext, nameof(viewFamilyCloningContext));
        Guard.ThrowIf.Argument.IsNull(connection, nameof(connection));

        ProductInstanceId hiddenObjectId = family.As<IBlanketObject>().HiddenObjectId;

        // The hidden object id may point at a nested instance, so the lookup uses its top
        // instance. If that instance is missing, the search ends with nothing to clone.
        if (!connection.TryGetProductInstance(hiddenObjectId.GetTopInstanceId(), out var boundProductInstance))
        {
            return Enumerable.Empty<AdditionalCloneSource>();
        }

        // This check must come before GetInstanceValuesToClone. It sets the context's cached view
        // check, which that call asserts is true, so reordering would make it throw.
        if (!viewFamilyCloningContext.DoesViewFamilyBelongToDestinationView(new ReadOnlyViewFamily(family)))
        {
            return Enumerable.Empty<AdditionalCloneSource>();
        }

        FamilyId blanketObjectId = family.Id;
        FamilyByTemplateKind kind = FamilyByTemplateIdProvider.GetTemplateKind(blanketObjectId);

        IEnumerable<AdditionalCloneSource> additionalSources;

        if (kind == FamilyByTemplateKind.BlanketObjectTemplate)
        {
            //Non-template family will refer to the template.
            
            additionalSources = new[]
            {
                new AdditionalCloneSource(
                    new CloneSourceWithTransformation(family, transformBy, default),
                    viewFamilyCloningContext.GetInstanceValuesToClone(blanketObjectId),
                    boundProductInstance
                )
            };
        }
        else
        {
            additionalSources = Enumerable.Empty<AdditionalCloneSource>();
        }

        return additionalSources;
    }
}
