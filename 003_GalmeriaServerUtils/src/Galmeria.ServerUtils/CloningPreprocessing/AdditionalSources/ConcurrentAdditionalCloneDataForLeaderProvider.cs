/*
 * Supplies extra clone data for leader families when the cloning context reports the same,
 * non-null view on both sides. It first resolves the top product instance the leader is bound to.
 * By the leader's template kind it then returns nothing, the leader alone, or the leader together
 * with its matching ITemplateLeaderReference from the source view. Every returned source uses the
 * caller's transformation and is tied to that top instance, and both non-empty cases also add the
 * template family's instance values from InstanceValuesToCloneFromTemplateFamilyCreator. Each
 * early exit returns AdditionalCloneData.Empty().
 */
using Galmeria.ModelsRepository;
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.BasicData.Leaders;
using Galmeria.ModelsRepository.Cloning;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Galmeria.ModelsRepository.Products;
using Galmeria.ModelsRepository.Views;
using Galmeria.ServerUtils.Cloning;
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Prisarix.Common.ValueObjects.Common;
using System;
using System.Collections.Generic;

namespace Galmeria.ServerUtils.CloningPreprocessing.AdditionalSources;


#pragma warning disable ACL0001 // Класс доступен в сборке, но неявно «sealed»
/// <summary>
/// Дополнительный провайдер информации для клонирования семейств-выносок.
/// </summary>
[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
internal sealed class ConcurrentAdditionalCloneDataForLeaderProvider : IConcurrentAdditionalCloneDataForPredefinedFamilyProvider
{
    /// <summary>
    /// См. описание в <see cref="IConcurrentAdditionalCloneDataForPredefinedFamilyProvider"/>.
    /// </summary>
    public Type FamilyBaseType =>
        typeof(ILeaderBase);

    /// <summary>
    /// См. описание в <see cref="IConcurrentAdditionalCloneDataForPredefinedFamilyProvider"/>.
    /// </summary>
    /// <exception cref="ArgumentNullException"></exception>
    public AdditionalCloneData Provide(
        IReadOnlyPredefinedFamily family,
        TransformationMatrix transformBy,
        ViewsCloningContext viewsCloningContext,
        IRepositoryReadAccess connection)
    {
        Guard.ThrowIf.Argument.IsNull(viewsCloningContext, nameof(viewsCloningContext));
        Guard.ThrowIf.Argument.IsNull(family, nameof(family));
        Guard.ThrowIf.Argument.IsNull(connection, nameof(connection));

        // Unless the context reports the views as the same and non-null, nothing extra is cloned.
        if (!viewsCloningContext.AreViewsSameAndNotNull)
            return AdditionalCloneData.Empty();

        // The predefined-family aggregator only routes families here whose type is assignable to
        // FamilyBaseType, ILeaderBase, and this cast relies on that.
        var leader = family.As<ILeaderBase>();

        //для выносок, привязанных к одной топ инстансу можно найти источник в том виде где они в списке
        //все вложенные привязки автоматом появятся в source при обработке аспектов
        ProductInstanceId boundProductInstance = leader.IdOfBoundProductInstance;
        // The lookup uses the top instance of the bound instance, so a leader bound to a nested
        // instance is attached to its root. If that root cannot be read through the connection,
        // nothing extra is cloned.
        if (!connection.TryGetProductInstance(boundProductInstance.GetTopInstanceId(), out var topBoundProductInstance))
            return AdditionalCloneData.Empty();

        FamilyId leaderId = family.Id;

        // The kind is derived from the family id alone and picks the branch below.
        var leaderKind = FamilyByTemplateIdProvider.GetTemplateKind(leaderId);

        switch (leaderKind)
        {
            case FamilyByTemplateKind.NotTemplate:
                return AdditionalCloneData.Empty();

            case FamilyByTemplateKind.LeaderTemplate:
                return GetAdditionalCloneDataForLeaderTemplate(
                    family,
                    viewsCloningContext,
                    transformBy,
                    boundProductInstance,
                    leaderId,
                    topBoundProductInstance);

            // Dimension and table templates clone only the leader itself, with the caller's
            // transformation, plus its template instance values.
            case FamilyByTemplateKind.DimensionTemplate:
            case FamilyByTemplateKind.TableTemplate:
                return new AdditionalCloneData(
                    cloneSources: new[]
                    {
                        new AdditionalCloneSource(
                            new CloneSourceWithTransformation(family, transformBy),
                            topBoundProductInstance),
                    },
                    instanceValuesToClone: GetAdditionalInstanceValues(
                        viewsCloningContext,
                        topBoundProductInstance,
                        leaderId));

            // A kind not listed here throws instead of quietly returning empty data.
            default:
                throw new ArgumentOutOfRangeException(nameof(leaderKind), "Invalid leader kind");
        }
    }

    /// <summary>
    /// Looks in the source view for the ITemplateLeaderReference that links this leader to its
    /// bound instance. On the first match it clones both the leader and that reference; with no
    /// match it returns empty data and no instance values.
    /// </summary>
    private static AdditionalCloneData GetAdditionalCloneDataForLeaderTemplate(
        IReadOnlyPredefinedFamily family,
        ViewsCloningContext viewsCloningContext,
        TransformationMatrix transformBy,
        ProductInstanceId boundProductInstance,
        FamilyId leaderId,
        IReadOnlyProductInstance topBoundProductInstance)
    {
        var view = viewsCloningContext.SourceView;
        if (view is null)
            return AdditionalCloneData.Empty();

        //Клонируем привязанный к лидеру шаблон.
        //Аспекты будут обработаны автоматом, потому не клонируем параметры, от которых могут зависеть аспекты.
        foreach (var linked in view.GetPredefinedFamilies<ITemplateLeaderReference>())
        {
            var reference = linked.Facade();
            // The reference must point at the exact bound instance, not at its top instance.
            if (reference.ProductInstanceId != boundProductInstance)
                continue;

            // Only the DataObjectId parts of the two family ids are compared.
            if (reference.TemplateLeaderId.DataObjectId != leaderId.DataObjectId)
                continue;

            // Returns on the first match, so any further matching references are ignored.
            return new AdditionalCloneData(
                cloneSources: new[]
                {
                    new AdditionalCloneSource(
                        new CloneSourceWithTransformation(family, transformBy),
                        topBoundProductInstance),
                    new AdditionalCloneSource(
                        new CloneSourceWithTransformation(linked.AsRepositoryObject(), transformBy),
                        topBoundProductInstance),
                },
                instanceValuesToClone: GetAdditionalInstanceValues(
                    viewsCloningContext,
                    topBoundProductInstance,
                    leaderId));
        }

        return AdditionalCloneData.Empty();
    }

    /// <summary>
    /// An iterator that yields zero or one item. The creator runs only when the sequence is
    /// enumerated, and nothing is yielded when it fails.
    /// </summary>
    private static IEnumerable<AdditionalInstanceValues> GetAdditionalInstanceValues(
        ViewsCloningContext viewsCloningContext,
        IReadOnlyProductInstance topBoundProductInstance,
        FamilyId leaderId)
    {
        if (InstanceValuesToCloneFromTemplateFamilyCreator.TryCreateInstanceValuesToCloneFromTemplateFamily(
                viewsCloningContext,
                leaderId,
                out InstanceValuesToClone instanceValuesToClone))
        {
            yield return new AdditionalInstanceValues(instanceValuesToClone, topBoundProductInstance);
        }
    }
}
