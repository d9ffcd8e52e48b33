/*
 * Handles cloned predefined families during a clone operation. It places each clone either into a
 * view or into a product, depending on whether the family's interface type is a view document
 * family. It also hands transformation and modification of the clone to pluggable setters and
 * modifiers. Both lists are ordered once at construction from most to least specific, and each
 * call uses the first entry that supports the family. If no entry supports the family, that step
 * does nothing.
 */
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelsRepository;
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.Cloning;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.Objects;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Galmeria.ModelsRepository.Products;
using Galmeria.ModelsRepository.Views;
using Galmeria.ServerUtils.ClonedFamilyModifiers;
using Galmeria.ServerUtils.FamilyTransformationAccessors;
using Prisarix.Collections.WriteProtected.Constant.List;
using Prisarix.Collections.WriteProtected.ReadOnly.List;
using Prisarix.Common.ValueObjects.Common;
using System.Collections.Generic;

namespace Galmeria.ServerUtils.CloningAdapters;

/// <summary>
/// One instance exists per lifetime scope matching the project tag, so the sorted lists below are
/// built once per such scope.
/// </summary>
[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
internal sealed class ConcurrentClonedPredefinedFamilyAdapterStrategy : IConcurrentClonedSpaceObjectAdapterStrategy
{
    private readonly ConstantList<IClonedFamilyTransformationSetter> _transformationSettersFromMostToLeastSpecific;
    private readonly ConstantList<IClonedFamilyModifier> _familyModifiersFromMostToLeastSpecific;

    public ConcurrentClonedPredefinedFamilyAdapterStrategy(
        IConcurrentRepositoryDataSchema dataSchema,
        IReadOnlyList<IClonedFamilyTransformationSetter> transformationSetters,
        IReadOnlyList<IClonedFamilyModifier> familyModifiers)
    {
        Guard.ThrowIf.Argument.IsNull(transformationSetters);
        Guard.ThrowIf.Argument.IsNull(familyModifiers);
        Guard.ThrowIf.Argument.IsNull(dataSchema);

        // Sorting here means each call only needs to take the first supporting setter, so the most
        // specific one wins over more general ones.
        _transformationSettersFromMostToLeastSpecific = transformationSetters.ToReadOnly().SortFromMostToLeastSpecific();
        _familyModifiersFromMostToLeastSpecific = familyModifiers.ToReadOnly().SortFromMostToLeastSpecific();

        // DataTypeId comes from the schema's predefined family data. It is the key this strategy
        // is selected by.
        DataTypeId = dataSchema.GetPredefinedFamilyData().DataTypeId;
    }

    public DataTypeId DataTypeId { get; }

    public void AddClonedObjectToModel(IReadWriteRepositoryObject clonedObject, IProduct destinationProduct, IProductView? destinationView)
    {
        Guard.ThrowIf.Argument.IsNull(destinationProduct);
        Guard.ThrowIf.Argument.IsNull(clonedObject);

        // The cast throws InvalidCastException if the object is not an IPredefinedFamily. This
        // strategy is only meant to receive predefined families.
        var predefinedFamily = (IPredefinedFamily)clonedObject;

        // The check looks at the interface type in the family's description, not the object's
        // runtime type. Families assignable to IViewDocumentFamily belong to a view, and all
        // others go to the product.
        if (typeof(IViewDocumentFamily).IsAssignableFrom(predefinedFamily.PredefinedFamilyDescription.IfaceType))
        {
            // A view document family needs a destination view; a null destinationView throws here
            // instead of failing inside the add.
            Guard.ThrowIf.Variable.IsNull(destinationView);

            // The result of TryAddClonedFamily is ignored, so a family that is not added causes no
            // error here.
            destinationView.TryAddClonedFamily(predefinedFamily);
        }
        else
        {
            destinationProduct.TryAddClonedFamily(predefinedFamily);
        }
    }

    public void TransformClonedObject(
        IRepositoryReadAccess readAccess,
        ICloneMap cloneMap,
        ClonePair clonePair,
        TransformationMatrix transformBy)
    {
        Guard.ThrowIf.Argument.IsNull(transformBy);
        Guard.ThrowIf.Argument.IsNull(readAccess);
        Guard.ThrowIf.Argument.IsNull(clonePair);
        Guard.ThrowIf.Argument.IsNull(cloneMap);


        // The source is cast as read-only and the clone as writable, because only the clone is
        // changed.
        var cloneSource = (IReadOnlyPredefinedFamily)clonePair.SourceObject;

        var clonedObject = (IPredefinedFamily)clonePair.ClonedObject;

        // The lookup runs on the clone's read-only view. A null result means no setter supports
        // this family, and the call below is skipped, leaving the clone untransformed.
        var supportingTransformationSetter = _transformationSettersFromMostToLeastSpecific.GetFirstSupportingOrNull(clonedObject.AsReadOnly());

        supportingTransformationSetter?.TransformClonedFamily(readAccess, cloneSource, clonedObject, transformBy, cloneMap);
    }

    public void ModifyClonedObject(IReadWriteRepositoryObject clonedObject, IProduct destinationProduct)
    {
        Guard.ThrowIf.Argument.IsNull(destinationProduct);
        Guard.ThrowIf.Argument.IsNull(clonedObject);

        var predefinedFamily = (IPredefinedFamily)clonedObject;

        // Same selection rule as for transformations: the most specific supporting modifier is
        // used, and when none supports the family nothing is modified.
        var supportingModifier = _familyModifiersFromMostToLeastSpecific.GetFirstSupportingOrNull(predefinedFamily.AsReadOnly());

        supportingModifier?.ModifyClonedFamily(predefinedFamily, destinationProduct);
    }
}
