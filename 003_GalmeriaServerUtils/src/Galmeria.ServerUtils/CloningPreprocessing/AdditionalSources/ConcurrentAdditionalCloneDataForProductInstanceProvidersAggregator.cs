/*
 * Passes a product-instance clone source to every registered product-instance provider and joins
 * their additional clone data in list order. Unlike the predefined-family aggregator there is no
 * type filter. Each provider is called for each instance and decides itself whether it adds
 * anything. SourceDataTypeId comes once from the schema's product-instance data.
 */
using Galmeria.ModelsRepository;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.Products;
using Galmeria.ServerUtils.Cloning;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;

namespace Galmeria.ServerUtils.CloningPreprocessing.AdditionalSources;

/// <summary>
/// Агрегатор провайдеров, которые предоставляют объекты для дополнительного клонирования для
/// экземпляра изделия.
/// </summary>
[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
internal sealed class
    ConcurrentAdditionalCloneDataForProductInstanceProvidersAggregator : IConcurrentAdditionalCloneDataProvider
{
    private readonly IReadOnlyList<IConcurrentAdditionalCloneDataForProductInstanceProvider> _providers;

    /// <summary>
    /// Создаёт объект из перечисленных провайдеров.
    /// </summary>
    /// <param name="dataSchema">Схема данных.</param>
    /// <param name="providers">Список провайдеров.</param>
    public ConcurrentAdditionalCloneDataForProductInstanceProvidersAggregator(
        IConcurrentRepositoryDataSchema dataSchema,
        IReadOnlyList<IConcurrentAdditionalCloneDataForProductInstanceProvider> providers)
    {
        Guard.ThrowIf.Argument.IsNull(dataSchema, nameof(dataSchema));
        Guard.ThrowIf.Argument.IsNull(providers, nameof(providers));
        // Fixed at construction from the data schema.
        SourceDataTypeId = dataSchema.GetProductInstanceData().DataTypeId;
        _providers = providers;
    }

    /// <summary>
    /// См. описание в <see cref="IConcurrentAdditionalCloneDataProvider"/>.
    /// </summary>
    public DataTypeId SourceDataTypeId { get; }

    /// <summary>
    /// См. описание в <see cref="IConcurrentAdditionalCloneDataProvider"/>.
    /// </summary>
    public AdditionalCloneData Provide(
        CloneSourceWithTransformation cloneSource,
        ViewsCloningContext viewsCloningContext,
        IRepositoryReadAccess connection)
    {
        Guard.ThrowIf.Argument.IsNull(viewsCloningContext, nameof(viewsCloningContext));
        Guard.ThrowIf.Argument.IsNull(cloneSource, nameof(cloneSource));
        Guard.ThrowIf.Argument.IsNull(connection, nameof(connection));

        // The cast throws InvalidCastException if the source object is not a product instance; the
        // source's transformation is not passed on.
        var productInstance = (IReadOnlyProductInstance)cloneSource.RepositoryObject;

        var additionalCloneData = AdditionalCloneData.Empty();

        foreach (IConcurrentAdditionalCloneDataForProductInstanceProvider provider in _providers)
        {
            // Each provider's result is appended in list order; with an empty provider list the
            // result stays Empty().
            additionalCloneData = additionalCloneData.Concat(provider.Provide(productInstance, viewsCloningContext, connection));
        }

        return additionalCloneData;
    }
}
