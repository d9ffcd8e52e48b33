/*
 * Gathers extra view-template families to clone alongside a product instance that holds a
 * graphical layout. Provide continues only when the instance contains an
 * IDwgViewTemplateGraphicalLayout family and the product with the same model id exists and
 * contains an IDwgViewTemplate. ProvideFilters seeds a builder with the matchers pointing at this
 * layout, then walks a three-level owner chain: instance filters owned by those matchers, family
 * filters owned by those instance filters, and property filters owned by those family filters.
 * Every collected family depends on the layout instance.
 */
using Galmeria.Core.Container;
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelsRepository.BasicData.DwgViewTemplate;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.Objects;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Galmeria.ModelsRepository.Products;
using Galmeria.ServerUtils.Cloning;
using Prisarix.Collections.WriteProtected.ReadOnly.List;
using Prisarix.Common.Guard;
using Prisarix.Common.ValueObjects.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.ServerUtils.CloningPreprocessing.AdditionalSources
{
    [InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
    internal sealed class ConcurrentAdditionalCloneDataForGraphicalLayoutProvider : IConcurrentAdditionalCloneDataForProductInstanceProvider
    {
        public AdditionalCloneData Provide
        (
            IReadOnlyProductInstance productInstance,
            ViewsCloningContext viewsCloningContext,
            IRepositoryReadAccess connection
        )
        {
            ThrowIf.Argument.IsNull(productInstance);
            ThrowIf.Argument.IsNull(connection);

            if (!productInstance.ContainsPredefinedFamilies<IDwgViewTemplateGraphicalLayout>())
                return AdditionalCloneData.Empty();

            // The view template product is looked up by the model id inside the instance's data
            // object id. If it is absent or holds no IDwgViewTemplate, no extra data is returned.
            var productModelId = productInstance.Id.DataObjectId.ModelId;
            if (!connection.TryGetProduct(productModelId, out var viewTemplateProduct) || !viewTemplateProduct.ContainsPredefinedFamilies<IDwgViewTemplate>())
                return AdditionalCloneData.Empty();

            return ProvideFilters(productInstance, viewTemplateProduct);
        }

        private static AdditionalCloneData ProvideFilters(IReadOnlyProductInstance graphicalLayout, IReadOnlyProduct viewTemplateProduct)
        {
            var graphicalLayoutId = graphicalLayout.Id;

            var familiesBuilder = new HierarchicalAdditionalFamiliesBuilder
            (
                viewTemplateProduct,
                graphicalLayout,
                GetMatchers(viewTemplateProduct)
                    .Where(m => m.Facade().GraphicalLayoutId.Equals(graphicalLayoutId))
                    .Select(m => ToAdditionalCloneSource(m, graphicalLayout))
            );
            // These calls must follow the owner chain, since each call matches owners only among
            // the families added by the call before it. The first call matches against the seeded
            // matchers.
            familiesBuilder.AddDependingFamilies<IDwgViewTemplateInstanceFilter>(f => f.GraphicalLayoutMatcherId);
            familiesBuilder.AddDependingFamilies<IDwgViewTemplateFamilyFilter>(f => f.OwningInstanceFilterId);
            familiesBuilder.AddDependingFamilies<IDwgViewTemplatePropertyFilter>(f => f.OwningFamilyFilterId);

            return AdditionalCloneData.WithSources(familiesBuilder.Build());
        }

        private static AdditionalCloneSource ToAdditionalCloneSource<TFacade>
        (
            ReadOnlyProductPredefinedFamily<TFacade> family,
            IReadOnlyRepositoryObject cloneDependency
        ) where TFacade : class, IPredefinedFamilyFacade
        {
            // TransformBy is null, so these template families are cloned without a transformation.
            return new(new(family.AsRepositoryObject(), TransformBy: null), cloneDependency);
        }

        private static IEnumerable<ReadOnlyProductPredefinedFamily<IDwgViewTemplateGraphicalLayoutMatcher>> GetMatchers(IReadOnlyProduct viewTemplateProduct)
        {
            return viewTemplateProduct.GetPredefinedFamilies<IDwgViewTemplateGraphicalLayoutMatcher>();
        }

        /// <summary>
        /// Collects families level by level in one list, where _startIndexOfOwnerFamilyRange marks
        /// where the previous level begins, so only that level serves as owners for the next.
        /// Example: 2 matchers occupy indices 0-1, and instance filters matching them are appended
        /// at 2-4. Family filters are then matched against the ids at indices 2-4 only.
        /// </summary>
        private struct HierarchicalAdditionalFamiliesBuilder
        {
            private readonly IReadOnlyProduct _viewTemplateProduct;
            private readonly IReadOnlyRepositoryObject _cloneDependency;
            private readonly List<AdditionalCloneSource> _familiesBuilder;
            /// <summary>
            /// Ids of the families in the current owner level, refilled before each level is added.
            /// </summary>
            private readonly HashSet<InstanceId> _currentFamilyOwnerIdsToClone;
            private int _startIndexOfOwnerFamilyRange;

            public HierarchicalAdditionalFamiliesBuilder(IReadOnlyProduct viewTemplateProduct, IReadOnlyRepositoryObject cloneDependency, IEnumerable<AdditionalCloneSource> initialFamilies)
            {
                _familiesBuilder = new List<AdditionalCloneSource>();

                ThrowIf.Argument.IsNull(cloneDependency);
                ThrowIf.Argument.IsNull(viewTemplateProduct);
                ThrowIf.Argument.IsNull(initialFamilies);

                _viewTemplateProduct = viewTemplateProduct;
                _cloneDependency = cloneDependency;
                _familiesBuilder = new(initialFamilies);
                _currentFamilyOwnerIdsToClone = new(_familiesBuilder.Count);
                _startIndexOfOwnerFamilyRange = 0;
            }

            public void AddDependingFamilies<TFacade>(Func<TFacade, InstanceId> ownerFamilyIdGetter) where TFacade : class, IPredefinedFamilyFacade
            {
                ThrowIf.Argument.IsNull(ownerFamilyIdGetter);

                // Index where this level's families will start. Once this call finishes, it
                // becomes the owner range start for the next call.
                var nextOwnerFamilyStartIndex = _familiesBuilder.Count;

                IEnumerable<ReadOnlyProductPredefinedFamily<TFacade>> families = _viewTemplateProduct.GetPredefinedFamilies<TFacade>();
                ClearAndFillCurrentFamilyIds();

                foreach (var family in families)
                {
                    var ownerFamilyId = ownerFamilyIdGetter.Invoke(family.Facade());
                    // A family whose owner id is not in the previous level is skipped. Families
                    // under unmatched owners, and their descendants, are therefore left out.
                    if (_currentFamilyOwnerIdsToClone.Contains(ownerFamilyId))
                    {
                        var cloneSource = ToAdditionalCloneSource(family, _cloneDependency);
                        _familiesBuilder.Add(cloneSource);
                    }
                }

                _startIndexOfOwnerFamilyRange = nextOwnerFamilyStartIndex;
            }

            /// <summary>
            /// Returns the builder's own list, not a copy made here.
            /// </summary>
            public IReadOnlyList<AdditionalCloneSource> Build() => _familiesBuilder;

            private void ClearAndFillCurrentFamilyIds()
            {
                var startIndex = _startIndexOfOwnerFamilyRange;
                var familiesRange = _familiesBuilder.ToReadOnly();
                _currentFamilyOwnerIdsToClone.Clear();
                _currentFamilyOwnerIdsToClone.EnsureCapacity(familiesRange.Count - startIndex);
                // Only the slice from the owner range start to the current end is read, meaning
                // the families added by the previous call, or the seeded matchers on the first
                // call.
                for (int i = startIndex; i < familiesRange.Count; i++)
                {
                    var repositoryObject = familiesRange[i].Source.RepositoryObject;
                    _currentFamilyOwnerIdsToClone.Add(repositoryObject.Id);
                }
            }
        }
    }
}
