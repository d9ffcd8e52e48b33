/*
 * Yields a clone source for each IGraphicSymbol family in the source view whose HiddenObjectId has
 * the given instance as its top instance. This way, symbols of nested instances come along with
 * their root.
 */
using Galmeria.ModelsRepository;
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.Products;
using Galmeria.ServerUtils.Cloning;
using System.Collections.Generic;
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelsRepository.Views;

namespace Galmeria.ServerUtils.CloningPreprocessing.AdditionalSources;

/// <summary>
/// Провайдер дополнительных источников клонирования, связанных с графическим обозначением.
/// </summary>
[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
internal sealed class
    ConcurrentAdditionalCloneSourcesForProductInstanceWithGraphicSymbolProvider
    : IConcurrentAdditionalCloneSourcesForProductInstanceWithLinkedViewFamiliesProvider
{
    /// <summary>
    /// См. описание в <see cref="IConcurrentAdditionalCloneSourcesForProductInstanceWithLinkedViewFamiliesProvider"/>.
    /// </summary>
    public IEnumerable<AdditionalCloneSource> Provide(
        IReadOnlyProductView sourceView,
        IReadOnlyProductInstance productInstance)
    {
        // These checks run lazily at the first MoveNext, because the method is an iterator.
        Guard.ThrowIf.Argument.IsNull(sourceView, nameof(sourceView));
        Guard.ThrowIf.Argument.IsNull(productInstance, nameof(productInstance));

        foreach (var graphicSymbol in sourceView.GetPredefinedFamilies<IGraphicSymbol>())
        {
            var graphicSymbolFacade = graphicSymbol.Facade();
            // The symbol's HiddenObjectId, reduced to its top instance, must equal this instance's
            // id.
            if (graphicSymbolFacade.HiddenObjectId.GetTopInstanceId() != productInstance.Id)
                continue;

            // No transformation is passed; the source is tied to the given instance.
            yield return new AdditionalCloneSource(
                cloneSource: new CloneSourceWithTransformation(
                    graphicSymbol.AsRepositoryObject(),
                    null),
                productInstance: productInstance);
        }
    }
}
