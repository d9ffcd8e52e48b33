/*
 * Decides which clone sources a leader family contributes, based on the kind encoded in its family
 * id. Leaders outside the destination view, or whose bound product instance has no resolvable top
 * instance, contribute nothing. A sovereign leader clones alone, with no instance values or
 * dependency. Leaders bound or attached to a template clone with the destination view's instance
 * values and depend on the top bound instance. A leader template also brings along the template
 * leader reference that points at it, and unknown kinds throw.
 */
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.BasicData.Leaders;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.Connection.Specializations;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.Families;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Galmeria.ModelsRepository.Products;
using Galmeria.ServerUtils.Cloning;
using Prisarix.Common.ValueObjects.Common;

namespace Galmeria.ServerUtils.CloningPreprocessing.AdditionalSources;

/// <summary>
/// Provides cloneSources (leaders and their dependencies) to clone for <see cref="ILeaderBase"/> leaders.
/// </summary>
[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
internal sealed class ConcurrentAdditionalCloneSourcesForLeaderProvider
    : IConcurrentAdditionalCloneSourcesForPredefinedFamilyProvider
{
    public Type FamilyBaseType => typeof(ILeaderBase);

    public IEnumerable<AdditionalCloneSource> Provide(
        IReadOnlyPredefinedFamily family,
        ViewFamilyCloningContext viewFamilyCloningContext,
        TransformationMatrix transformBy,
        IRepositoryReadAccess connection
    )
    {
        Guard.ThrowIf.Argument.IsNull(viewFamilyCloningContext,nameof(viewFamilyCloningContext));
        Guard.ThrowIf.Argument.IsNull(family, nameof(family));
        Guard.ThrowIf.Argument.IsNull(connection, nameof(connection));

        // This runs first so that the context's cached view check is true for the
        // GetInstanceValuesToClone and GetSourcePredefinedFamilies calls below, which throw
        // otherwise.
        if (!viewFamilyCloningContext.DoesViewFamilyBelongToDestinationView(new ReadOnlyViewFamily(family)))
        {
            return Enumerable.Empty<AdditionalCloneSource>();
        }
        
        ProductInstanceId boundProductInstance = family.As<ILeaderBase>().IdOfBoundProductInstance;

        // Only the top instance is used as the clone dependency. The full bound id is still passed
        // on for matching template references.
        if (!connection.TryGetProductInstance(boundProductInstance.GetTopInstanceId(), out var topBoundProductInstance))
        {
            return Enumerable.Empty<AdditionalCloneSource>();
        }

        FamilyId leaderId = family.Id;
        FamilyByTemplateKind leaderKind = FamilyByTemplateIdProvider.GetTemplateKind(leaderId);

        // The two template-derived kinds build identical single sources. Only the template case
        // may return zero or two entries.
        IEnumerable<AdditionalCloneSource> additionalSources = leaderKind switch {
            FamilyByTemplateKind.SovereignLeader => new[] // Note collection is of length 1.
            {
                //No dependencies: this is normal leader.
                new AdditionalCloneSource(new CloneSourceWithTransformation(family, transformBy, default), default)
            },

            FamilyByTemplateKind.LeaderTemplate =>
                GetAdditionalCloneSourcesForLeaderTemplate(
                    family, viewFamilyCloningContext, transformBy, boundProductInstance, leaderId, topBoundProductInstance
                ),

            FamilyByTemplateKind.LeaderBoundToTemplate => new[] // Note collection is of length 1.
            {
                //Leader derived from template in the same document (most easy case).
                new AdditionalCloneSource(
                    new CloneSourceWithTransformation(family, transformBy, default),
                    viewFamilyCloningContext.GetInstanceValuesToClone(leaderId),
                    topBoundProductInstance
                )
            },

            FamilyByTemplateKind.LeaderAttachedToTemplate => new[] // Note collection is of length 1.
            {
                //Attached template leader will refer to the template - view.
                new AdditionalCloneSource(
                    new CloneSourceWithTransformation(family, transformBy, default),
                    viewFamilyCloningContext.GetInstanceValuesToClone(leaderId),
                    topBoundProductInstance
                )
            },

            _ => throw new ArgumentOutOfRangeException(nameof(leaderKind), "Invalid leader kind")
        };

        return additionalSources;
    }

    /// <summary>
    /// Searches the destination view's template leader references for the first one that matches. A
    /// match needs a product instance equal to the full bound id and a template leader with the
    /// same data object id as this leader. On a match it returns the leader without instance
    /// values, followed by the reference carrying the leader's instance values; both share the
    /// transformation and depend on the top bound instance.
    /// </summary>
    private static IEnumerable<AdditionalCloneSource> GetAdditionalCloneSourcesForLeaderTemplate(
        IReadOnlyPredefinedFamily family,
        ViewFamilyCloningContext viewFamilyCloningContext,
        TransformationMatrix transformBy,
        ProductInstanceId boundProductInstance,
        FamilyId leaderId,
        IReadOnlyProductInstance topBoundProductInstance
    )
    {
        var templateReferences = viewFamilyCloningContext.GetSourcePredefinedFamilies<ITemplateLeaderReference>();

        foreach (var templateReference in templateReferences)
        {
            var refKindOfLeaderTemplate = templateReference.Facade();

            if (
                refKindOfLeaderTemplate.ProductInstanceId == boundProductInstance &&
                refKindOfLeaderTemplate.TemplateLeaderId.DataObjectId == leaderId.DataObjectId
            )
            {
                return new[] // Note collection is of length 2.
                {
                    new AdditionalCloneSource(
                        new CloneSourceWithTransformation(family, transformBy, default),
                        default,
                        topBoundProductInstance
                    ),

                    new AdditionalCloneSource(
                        new CloneSourceWithTransformation(templateReference.AsRepositoryObject(), transformBy, default),
                        viewFamilyCloningContext.GetInstanceValuesToClone(leaderId),
                        topBoundProductInstance
                    )
                };
            }
        }

        // Reached when no reference matched or the view has none. In that case the leader template
        // contributes nothing.
        return Enumerable.Empty<AdditionalCloneSource>();
    }
}
