/*
 * Acts as a single product-instance provider that gathers clone sources from every
 * linked-view-family sub-provider for the source view, such as the black-list and graphic-symbol
 * providers. It returns data only when the context reports the views as the same and non-null. In
 * that case the data holds sources only, with no instance values.
 */
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelsRepository;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.Products;
using Galmeria.ServerUtils.Cloning;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Galmeria.ModelsRepository.Views;

namespace Galmeria.ServerUtils.CloningPreprocessing.AdditionalSources;

/// <summary>
/// Поставщик вспомогательных источников клонирования для <see cref="IReadOnlyProductInstance"/>.
/// </summary>
[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
internal sealed class
    ConcurrentAdditionalCloneDataForProductInstanceWithLinkedViewFamiliesProvider
    : IConcurrentAdditionalCloneDataForProductInstanceProvider
{
    /// <summary>
    /// The sub-providers are asked in list order; each yields sources for the given view and
    /// instance.
    /// </summary>
    private readonly IReadOnlyList<IConcurrentAdditionalCloneSourcesForProductInstanceWithLinkedViewFamiliesProvider>
        _providers;

    /// <summary>
    /// Создаёт объект по перечню одиночных провайдеров.
    /// </summary>
    /// <param name="providers">Провайдеры.</param>
    public ConcurrentAdditionalCloneDataForProductInstanceWithLinkedViewFamiliesProvider(
        IReadOnlyList<IConcurrentAdditionalCloneSourcesForProductInstanceWithLinkedViewFamiliesProvider> providers)
    {
        Guard.ThrowIf.Argument.IsNull(providers, nameof(providers));
        _providers = providers;
    }

    /// <summary>
    /// См. описание в <see cref="IConcurrentAdditionalCloneDataForProductInstanceProvider"/>.
    /// </summary>
    public AdditionalCloneData Provide(
        IReadOnlyProductInstance productInstance,
        ViewsCloningContext viewsCloningContext,
        IRepositoryReadAccess connection)
    {
        Guard.ThrowIf.Argument.IsNull(viewsCloningContext, nameof(viewsCloningContext));
        Guard.ThrowIf.Argument.IsNull(productInstance, nameof(productInstance));

        // Cloning between different views adds no sources here.
        if (!viewsCloningContext.AreViewsSameAndNotNull)
            return AdditionalCloneData.Empty();

        return AdditionalCloneData.WithSources(GetAttachedFamilies(productInstance, viewsCloningContext.SourceView));
    }

    private IEnumerable<AdditionalCloneSource> GetAttachedFamilies(
        IReadOnlyProductInstance productInstance,
        IReadOnlyProductView? sourceView)
    {
        // A null source view gives an empty sequence without calling any sub-provider.
        if (sourceView is null)
            return Enumerable.Empty<AdditionalCloneSource>();

        var result = Enumerable.Empty<AdditionalCloneSource>();
        foreach (var provider in _providers)
        {
            // Concat is lazy, so the sub-provider iterators, and their argument checks, run only
            // when the result is enumerated.
            result = result.Concat(provider.Provide(sourceView, productInstance));
        }

        return result;
    }
}
