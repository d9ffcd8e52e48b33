/*
 * Routes a predefined family clone source to every registered provider whose base type the
 * family's type matches or derives from. Their results are chained in registration order. The data
 * type id read from the schema at construction identifies the source objects this aggregator
 * handles.
 */
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelsRepository;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.Families;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Prisarix.Collections.WriteProtected.ReadOnly.List;
using Galmeria.ServerUtils.Cloning;
using Prisarix.Common.ValueObjects.Common;
using static Guard;

namespace Galmeria.ServerUtils.CloningPreprocessing.AdditionalSources;

/// <summary>
/// Aggregates all standard implementations of <see cref="IConcurrentAdditionalCloneSourcesForPredefinedFamilyProvider"/>.
/// </summary>
[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
internal sealed class ConcurrentAdditionalCloneSourcesForPredefinedFamilyProvidersAggregator
    : IConcurrentAdditionalCloneSourcesProvider
{
    private readonly IReadOnlyList<IConcurrentAdditionalCloneSourcesForPredefinedFamilyProvider> _providers;

    public ConcurrentAdditionalCloneSourcesForPredefinedFamilyProvidersAggregator(
        IConcurrentRepositoryDataSchema dataSchema,
        IReadOnlyList<IConcurrentAdditionalCloneSourcesForPredefinedFamilyProvider> providers
    )
    {
        ThrowIf.Argument.IsNull(dataSchema, nameof(dataSchema));
        ThrowIf.Argument.IsNull(providers, nameof(providers));

        SourceDataTypeId = dataSchema.GetPredefinedFamilyData().DataTypeId;
        _providers = providers;
    }

    public DataTypeId SourceDataTypeId { get; }

    public IEnumerable<AdditionalCloneSource> Provide(
        CloneSourceWithTransformation cloneSource,
        ViewFamilyCloningContext viewFamilyCloningContext,
        IRepositoryReadAccess connection
    )
    {
        ThrowIf.Argument.IsNull(cloneSource, nameof(cloneSource));
        ThrowIf.Argument.IsNull(viewFamilyCloningContext, nameof(viewFamilyCloningContext));
        ThrowIf.Argument.IsNull(connection, nameof(connection));

        // The cast assumes the source object is a predefined family. Any other object throws
        // InvalidCastException here.
        var family = (IReadOnlyPredefinedFamily)cloneSource.RepositoryObject;
        TransformationMatrix transformation = cloneSource.TransformBy;

        var allAdditionalSources = Enumerable.Empty<AdditionalCloneSource>();

        // A family matching several providers gets all their sources. A family matching none gets
        // an empty sequence.
        foreach (var provider in _providers.ToReadOnly())
        {
            // IsAssignableFrom accepts the exact base type as well as any type deriving from or
            // implementing it.
            if (provider.FamilyBaseType.IsAssignableFrom(family.FamilyDescription.FamilyType))
            {

                var additionalSources = provider.Provide(
                    family,
                    viewFamilyCloningContext,
                    transformation,
                    connection
                );

                // Concat links the sequences without copying them into one list.
                allAdditionalSources = allAdditionalSources.Concat(additionalSources);
            }
        }

        return allAdditionalSources;
    }
}
