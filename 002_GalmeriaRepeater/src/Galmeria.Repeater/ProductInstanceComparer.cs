/*
 * Decides whether two product instances are interchangeable. They must share a ProductId, have no
 * current-context instance values other than a transformation or target length, and have equal
 * sets of current-context opened fields once those same two fields are removed. The two field ids
 * are resolved once in the constructor from the space graphic model and linear volume facades.
 * Each instance gets its own exclusions based on which of those families it contains. The left
 * instance's filtered set is then compared with the right instance's filtered sequence.
 */
using System.Collections.Generic;
using System.Linq;
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.DataProvider.Fields;
using Galmeria.ModelsRepository.Objects;
using Galmeria.ModelsRepository.Products;
using Galmeria.ModelsRepository.Services;
using Prisarix.Common.Guard;
using Prisarix.Common.ValueObjects.Common;
using Prisarix.Collections.WriteProtected.ReadOnly.Dictionary;
using Prisarix.Collections.WriteProtected.ReadOnly.Set;

namespace Galmeria.Repeater;

[InstancePerRequest(typeof(IApplicationLifetimeTag))]
internal sealed class ProductInstanceComparer : IProductInstanceComparer
{
    private readonly DataValueFieldId _transformationFieldId;
    private readonly DataValueFieldId _targetLengthFieldId;
    /// <summary>
    /// Equality comparer for the filtered copy of opened fields; that copy is the left side of
    /// SetEquals, so this comparer decides matches whenever exclusions apply.
    /// </summary>
    private static readonly InstanceFieldIdWithoutTopObjectComparer InstanceFieldIdWithoutTopObjectComparer = new();

    public ProductInstanceComparer(IConcurrentFamilyFacadeFieldIdProvider familyFacadeFieldIdProvider)
    {
        Guard.ThrowIf.Argument.IsNull(familyFacadeFieldIdProvider, nameof(familyFacadeFieldIdProvider));

        _transformationFieldId = familyFacadeFieldIdProvider
            .FromPredefinedFacade<ISpaceGraphicModel, TransformationMatrix>(facade => facade.Transformation);

        _targetLengthFieldId = familyFacadeFieldIdProvider
            .FromPredefinedFacade<ILinearVolume, Distance>(facade => facade.TargetLength);
    }

    public bool AreProductInstancesEqual(IProductInstance leftProductInstance, IProductInstance rightProductInstance)
    {
        Guard.ThrowIf.Argument.IsNull(rightProductInstance, nameof(rightProductInstance));
        Guard.ThrowIf.Argument.IsNull(leftProductInstance, nameof(leftProductInstance));

        // Cheapest test first: instances of different products are never equal.
        if (!leftProductInstance.Product.ProductId.Equals(rightProductInstance.Product.ProductId))
        {
            return false;
        }

        var (excludedTransformationId, excludedTargetLengthId) = GetExcludedFieldIds(leftProductInstance);

        // Any current-context value besides the excluded ones makes the instances unequal, even if
        // the other side holds the same value.
        if (GetCurrentContextFieldCount(leftProductInstance, excludedTransformationId, excludedTargetLengthId) != 0)
        {
            return false;
        }

        var (rightExcludedTransformationId, rightExcludedTargetLengthId) = GetExcludedFieldIds(rightProductInstance);

        if (GetCurrentContextFieldCount(rightProductInstance, rightExcludedTransformationId, rightExcludedTargetLengthId) != 0)
        {
            return false;
        }

        // Left uses its own exclusions and right uses its own, so the transformation field is
        // removed only from an instance that contains a space graphic model.
        var leftOpenedFields = GetCurrentContextOpenedFields(leftProductInstance, excludedTransformationId, excludedTargetLengthId);

        return AreCurrentContextOpenedFieldsEqual(leftOpenedFields, rightProductInstance, rightExcludedTransformationId, rightExcludedTargetLengthId);
    }

    private (DataValueFieldId excludedTransformationId, DataValueFieldId excludedTargetLengthId) GetExcludedFieldIds(IProductInstance productInstance)
    {
        // Null means the instance lacks that family, so nothing is excluded for it.
        var excludedTransformationId = ((IProductInstanceComposition)productInstance).ContainsPredefinedFamilies<ISpaceGraphicModel>() ? _transformationFieldId : null;
        var excludedTargetLengthId = ((IProductInstanceComposition)productInstance).ContainsPredefinedFamilies<ILinearVolume>() ? _targetLengthFieldId : null;

        return (excludedTransformationId, excludedTargetLengthId);
    }

    private static int GetCurrentContextFieldCount(IProductInstance productInstance, DataValueFieldId excludedTransformationId, DataValueFieldId excludedTargetLengthId)
    {
        var instanceValues = ((IReadOnlyRepositoryObjectReflection)((IReadWriteRepositoryObject)productInstance).GetObjectReflection())
            .GetCurrentContextInstanceValues();

        // With no exclusions, every value counts and the loop is skipped.
        if (excludedTransformationId is null && excludedTargetLengthId is null)
        {
            return instanceValues.Count;
        }

        var excludedCount = 0;

        foreach (var (id, _) in instanceValues)
        {
            if (id.DataFieldId.Equals(excludedTransformationId)
                || id.DataFieldId.Equals(excludedTargetLengthId))
            {
                excludedCount++;
            }
        }

        // Example: three current-context values, one of them the transformation field with its
        // exclusion active, give 3 - 1 = 2, which is not 0, so AreProductInstancesEqual returns
        // false.
        return instanceValues.Count - excludedCount;
    }

    private static ReadOnlySet<InstanceFieldId> GetCurrentContextOpenedFields(IProductInstance productInstance, DataValueFieldId excludedTransformationId, DataValueFieldId excludedTargetLengthId)
    {
        var currentOpenedFields = ((IReadOnlyRepositoryObjectReflection)((IReadWriteRepositoryObject)productInstance).GetObjectReflection()).GetCurrentContextOpenedFields();

        // Without exclusions, the reflection's own set is returned unchanged, so SetEquals later
        // uses that set's comparer instead of InstanceFieldIdWithoutTopObjectComparer.
        if (excludedTransformationId is null
            && excludedTargetLengthId is null)
        {
            return currentOpenedFields;
        }

        // Copies into a new set so that RemoveWhere leaves the set returned by the reflection
        // untouched.
        var newOpenedFields = new HashSet<InstanceFieldId>(currentOpenedFields.AsReadOnly(), InstanceFieldIdWithoutTopObjectComparer);

        newOpenedFields.RemoveWhere(id =>
            id.DataFieldId.Equals(excludedTransformationId)
            || id.DataFieldId.Equals(excludedTargetLengthId));

        return newOpenedFields;
    }

    private static bool AreCurrentContextOpenedFieldsEqual(
        ReadOnlySet<InstanceFieldId> targetFields,
        IProductInstance productInstance,
        DataValueFieldId excludedTransformationId,
        DataValueFieldId excludedTargetLengthId)
    {
        var currentOpenedFields = ((IReadOnlyRepositoryObjectReflection)((IReadWriteRepositoryObject)productInstance).GetObjectReflection())
            .GetCurrentContextOpenedFields().AsEnumerable();

        if (excludedTransformationId is null && excludedTargetLengthId is null)
        {
            // SetEquals ignores order and duplicates in the right-hand sequence.
            return targetFields.SetEquals(currentOpenedFields);
        }

        // Filtered lazily; the sequence is enumerated only inside SetEquals.
        var updatedFields = ExcludeInstanceFieldIdsByDataValueFields(currentOpenedFields, excludedTransformationId, excludedTargetLengthId);

        return targetFields.SetEquals(updatedFields);
    }

    private static IEnumerable<InstanceFieldId> ExcludeInstanceFieldIdsByDataValueFields(IEnumerable<InstanceFieldId> instanceFieldIds, DataValueFieldId excludedTransformationId, DataValueFieldId excludedTargetLengthId)
    {
        foreach (var instanceFieldId in instanceFieldIds)
        {
            if (!instanceFieldId.DataFieldId.Equals(excludedTransformationId)
                && !instanceFieldId.DataFieldId.Equals(excludedTargetLengthId))
            {
                yield return instanceFieldId;
            }
        }
    }
}
