/*
 * Sends a predefined-family clone source to every registered family provider whose FamilyBaseType
 * is assignable from the family's type, and joins their results in list order. Each matching
 * provider gets the same family, transformation, context and connection. When no provider matches,
 * empty data is returned. SourceDataTypeId is read once from the data schema at construction.
 */
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelsRepository;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.Families;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Galmeria.ServerUtils.Cloning;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Prisarix.Collections.WriteProtected.ReadOnly.List;

namespace Galmeria.ServerUtils.CloningPreprocessing.AdditionalSources;

/// <summary>
/// Агрегатор провайдеров, которые предоставляют объекты для дополнительного клонирования для
/// предопределённых семейств.
/// </summary>
[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
internal sealed class
    ConcurrentAdditionalCloneDataForPredefinedFamilyProvidersAggregator : IConcurrentAdditionalCloneDataProvider
{
    /// <summary>
    /// The order of providers in this list is the order of their parts in the combined result.
    /// </summary>
    private readonly IReadOnlyList<IConcurrentAdditionalCloneDataForPredefinedFamilyProvider> _providers;

    /// <summary>
    /// Создаёт объект из перечисленных провайдеров.
    /// </summary>
    /// <param name="dataSchema">Схема данных.</param>
    /// <param name="providers">Список провайдеров.</param>
    public ConcurrentAdditionalCloneDataForPredefinedFamilyProvidersAggregator(
        IConcurrentRepositoryDataSchema dataSchema,
        IReadOnlyList<IConcurrentAdditionalCloneDataForPredefinedFamilyProvider> providers)
    {
        Guard.ThrowIf.Argument.IsNull(dataSchema, nameof(dataSchema));
        Guard.ThrowIf.Argument.IsNull(providers, nameof(providers));

        // Taken from the schema's predefined-family data once and never changed afterwards.
        SourceDataTypeId = dataSchema.GetPredefinedFamilyData().DataTypeId;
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

        // The cast throws InvalidCastException if the source object is not a predefined family.
        var family = (IReadOnlyPredefinedFamily)cloneSource.RepositoryObject;
        var transformBy = cloneSource.TransformBy;

        AdditionalCloneData additionalCloneData = AdditionalCloneData.Empty();
        foreach (IConcurrentAdditionalCloneDataForPredefinedFamilyProvider concurrentAdditionalCloneProvider in
                 _providers.ToReadOnly())
        {
            // This is a base-type match, not equality: a provider with FamilyBaseType ILeaderBase
            // handles any family type that implements ILeaderBase. Several providers may match the
            // same family.
            if (concurrentAdditionalCloneProvider.FamilyBaseType.IsAssignableFrom(family.FamilyDescription.FamilyType))
            {
                var currentCloneData = concurrentAdditionalCloneProvider.Provide(
                    family,
                    transformBy,
                    viewsCloningContext,
                    connection);
                // Concat accumulates results, so every matching provider contributes; with no
                // match the initial Empty() is returned.
                additionalCloneData = additionalCloneData.Concat(currentCloneData);
            }
        }

        return additionalCloneData;
    }
}
