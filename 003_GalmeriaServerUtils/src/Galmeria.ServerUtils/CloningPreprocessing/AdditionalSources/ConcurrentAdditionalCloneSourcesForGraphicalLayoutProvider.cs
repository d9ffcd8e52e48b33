/*
 * Collects the view-template filter families that must be cloned along with a graphical layout
 * product instance. Provide stops early unless the instance holds graphical layout families and
 * its product, found by model id, holds view templates. ProvideFilters then walks four levels in
 * order: matchers pointing at this layout, instance filters owned by those matchers, family
 * filters owned by those instance filters, and property filters owned by those family filters. All
 * levels share one growing list and one reused id set, and each source depends on the layout
 * instance.
 */
using System.Diagnostics.CodeAnalysis;
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.BasicData.DwgViewTemplate;
using Galmeria.ModelsRepository.Cloning;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.Connection.Specializations;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.Families;
using Galmeria.ModelsRepository.Objects;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Galmeria.ModelsRepository.Products;
using Prisarix.Collections.WriteProtected.ReadOnly.List;
using Galmeria.ModelsRepository.Views;
using Galmeria.ServerUtils.Cloning;
using static Guard;

namespace Galmeria.ServerUtils.CloningPreprocessing.AdditionalSources;

[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
internal sealed class ConcurrentAdditionalCloneSourcesForGraphicalLayoutProvider
    : IConcurrentAdditionalCloneSourcesForProductInstanceProvider
{
    [SuppressMessage(
        "ReSharper",
        "ComplexConditionExpression",
        Justification = "Readability."
    )]
    public IEnumerable<AdditionalCloneSource> Provide(
        IReadOnlyProductInstance productInstance,
        CloningMetaData cloningMetaData,
        IProductView destinationView,
        IRepositoryReadAccess connection
    )
    {
        ThrowIf.Argument.IsNull(productInstance, nameof(productInstance));
        ThrowIf.Argument.IsNull(connection, nameof(connection));

        if (!productInstance.ContainsPredefinedFamilies<IDwgViewTemplateGraphicalLayout>())
        {
            return Enumerable.Empty<AdditionalCloneSource>();
        }

        // The product is found from the model part of the instance's data object id. A failed
        // lookup and a product without view templates both give an empty result.
        if (!connection.TryGetProduct(productInstance.Id.DataObjectId.ModelId, out var productWithLayouts) ||
            !productWithLayouts.ContainsPredefinedFamilies<IDwgViewTemplate>())
        {
            return Enumerable.Empty<AdditionalCloneSource>();
        }

        return ProvideFilters(productInstance, productWithLayouts);
    }

    private static IEnumerable<AdditionalCloneSource> ProvideFilters(
        IReadOnlyProductInstance graphicalLayout,
        IReadOnlyProduct viewTemplateProduct
    )
    {
        ProductInstanceId graphicalLayoutId = graphicalLayout.Id;

        // Level one keeps only matchers whose GraphicalLayoutId equals this instance's id. The
        // list then grows in place as each deeper level is appended.
        List<AdditionalCloneSource> additionalFamilies =
            GetMatchers(viewTemplateProduct)
                .Where(m => m.Facade().GraphicalLayoutId.Equals(graphicalLayoutId))
                .Select(m => ToAdditionalCloneSource(m, graphicalLayout))
                .ToList();

        // This is the index where instance filters will start. For example, two matchers give
        // familyCount 2, so instance filters fill indices 2 onward.
        var familyCount = additionalFamilies.Count;

        var dependentFamiliesIds = new HashSet<InstanceId>(familyCount);

        AddFamilies<IDwgViewTemplateInstanceFilter>(
            viewTemplateProduct,
            f => f.GraphicalLayoutMatcherId,
            additionalFamilies,
            0,
            dependentFamiliesIds,
            graphicalLayout
        );

        // Taken after instance filters are appended, this marks where family filters begin. With 2
        // matchers and 3 instance filters it is 5.
        var indexBeforeInstanceFilters = additionalFamilies.Count;

        // Start index familyCount selects only the instance filter ids as parents (indices 2 to 4
        // in the example).
        AddFamilies<IDwgViewTemplateFamilyFilter>(
            viewTemplateProduct,
            f => f.OwningInstanceFilterId,
            additionalFamilies,
            familyCount,
            dependentFamiliesIds,
            graphicalLayout
        );

        // Start index indexBeforeInstanceFilters selects only the family filter ids as parents (5
        // onward in the example). Property filters are appended last.
        AddFamilies<IDwgViewTemplatePropertyFilter>(
            viewTemplateProduct,
            f => f.OwningFamilyFilterId,
            additionalFamilies,
            indexBeforeInstanceFilters,
            dependentFamiliesIds,
            graphicalLayout
        );

        return additionalFamilies;
    }

    /// <summary>
    /// Refills the shared id set from the list entries at and after firstDependentFamilyIndex. It
    /// then appends every TFacade family whose parent id, read by dependentIdGetter, is in that
    /// set. Because the set is filled before the loop, families appended here never act as parents
    /// within their own level.
    /// </summary>
    private static void AddFamilies<TFacade>(
        IReadOnlyProduct viewTemplateProduct,
        Func<TFacade, InstanceId> dependentIdGetter,
        List<AdditionalCloneSource> additionalFamilies,
        int firstDependentFamilyIndex,
        HashSet<InstanceId> dependentFamiliesIds,
        IReadOnlyRepositoryObject cloneDependency
    )
        where TFacade : class, IPredefinedFamilyFacade
    {
        var dependentFamilies = viewTemplateProduct.GetPredefinedFamilies<TFacade>();
        
        ClearAndFillAdditionalSourcesIds(
            additionalFamilies, firstDependentFamilyIndex, dependentFamiliesIds
        );
        
        foreach (var dependentFamily in dependentFamilies)
        {
            var parentId = dependentIdGetter.Invoke(dependentFamily.Facade());

            if (dependentFamiliesIds.Contains(parentId))
            {
                AdditionalCloneSource asAdditionalSource = ToAdditionalCloneSource(dependentFamily, cloneDependency);
                additionalFamilies.Add(asAdditionalSource);
            }
        }
    }

    private static AdditionalCloneSource ToAdditionalCloneSource<TFacade>(
        ReadOnlyProductPredefinedFamily<TFacade> family,
        IReadOnlyRepositoryObject cloneDependency
    )
        where TFacade : class, IPredefinedFamilyFacade
    {
        // Each source uses a default transformation and default instance values, so filters are
        // cloned as they are, tied only to cloneDependency.
        return new AdditionalCloneSource(
            new CloneSourceWithTransformation(family.AsRepositoryObject(), default, default),
            default,
            cloneDependency
        );
    }

    private static void ClearAndFillAdditionalSourcesIds(
        ReadOnlyList<AdditionalCloneSource> additionalSources,
        int startFrom,
        HashSet<InstanceId> ids
    )
    {
        // Clearing drops the previous level's ids so that only the immediate parent level matches.
        // The capacity covers the entries read below.
        ids.Clear();
        ids.EnsureCapacity(additionalSources.Count - startFrom);

        for (int i = startFrom; i < additionalSources.Count; i++)
        {
            var repositoryObject = additionalSources[i].Source.RepositoryObject;
            ids.Add(repositoryObject.Id);
        }
    }

    private static IEnumerable<ReadOnlyProductPredefinedFamily<IDwgViewTemplateGraphicalLayoutMatcher>> GetMatchers(
        IReadOnlyProduct viewTemplateProduct
    )
    {
        return viewTemplateProduct.GetPredefinedFamilies<IDwgViewTemplateGraphicalLayoutMatcher>();
    }
}
