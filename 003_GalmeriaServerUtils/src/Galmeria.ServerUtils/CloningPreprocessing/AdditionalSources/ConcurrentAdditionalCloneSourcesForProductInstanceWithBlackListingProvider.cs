/*
 * Yields a clone source for each IProductInstanceExcludeFromApplyingFamilyByViewTemplate family in
 * the source view whose product instance has the given instance as its top instance.
 */
using Galmeria.ModelsRepository;
using Galmeria.ModelsRepository.BasicData.DwgViewTemplate;
using Galmeria.ModelsRepository.Products;
using Galmeria.ServerUtils.Cloning;
using System.Collections.Generic;
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelsRepository.Views;

namespace Galmeria.ServerUtils.CloningPreprocessing.AdditionalSources;

/// <summary>
/// Провайдер дополнительных источников клонирования, связанных с черным списком.
/// </summary>
[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
internal sealed class
    ConcurrentAdditionalCloneSourcesForProductInstanceWithBlackListingProvider
    : IConcurrentAdditionalCloneSourcesForProductInstanceWithLinkedViewFamiliesProvider
{
    /// <summary>
    /// См. описание в <see cref="IConcurrentAdditionalCloneSourcesForProductInstanceWithLinkedViewFamiliesProvider"/>.
    /// </summary>
    public IEnumerable<AdditionalCloneSource> Provide(
        IReadOnlyProductView sourceView,
        IReadOnlyProductInstance productInstance)
    {
        // Because this is an iterator method, these checks run at the first MoveNext, not when
        // Provide is called.
        Guard.ThrowIf.Argument.IsNull(productInstance, nameof(productInstance));
        Guard.ThrowIf.Argument.IsNull(sourceView, nameof(sourceView));

        foreach (var blackListElement in
                 sourceView.GetPredefinedFamilies<IProductInstanceExcludeFromApplyingFamilyByViewTemplate>())
        {
            var blackListElementFacade = blackListElement.Facade();
            // Comparing top instances means entries for nested instances of this instance are
            // included as well.
            if (blackListElementFacade.ProductInstanceId.GetTopInstanceId() != productInstance.Id)
                continue;

            // A null transformation is passed, and the source is tied to the given instance.
            yield return new AdditionalCloneSource(
                cloneSource: new CloneSourceWithTransformation(
                    blackListElement.AsRepositoryObject(),
                    null),
                productInstance: productInstance);
        }
    }
}
