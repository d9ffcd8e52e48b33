/*
 * Finds or creates repeater products in a repository and wires their formula dependencies. Lookup
 * scans the repository's products for one that is already a repeater of the given product or
 * product instance, and falls back to creation only when none matches. Creation picks a unique
 * name and makes a new named product. It then places the repetitive item in it, as a fresh
 * instance for a product or a clone for an instance. Finally it adds four predefined families and
 * sets formulas that tie the repeated instance's transformation and count to the axis and repeat
 * parameters. The clone service and the instance comparer are the only injected state.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Galmeria.ModelsRepository.Products;
using Galmeria.ModelsRepository.SpaceModel;
using Galmeria.Repeater.Resources;
using Galmeria.ServerUtils.Cloning;

using Prisarix.Collections.WriteProtected.Constant.List;
using Prisarix.Collections.WriteProtected.ReadOnly.List;
using Prisarix.Common.ValueObjects.Common;

using static Guard.ThrowIf;
using static Galmeria.Repeater.RepeaterPropertySetter;

namespace Galmeria.Repeater;

[InstancePerRequest(typeof(IApplicationLifetimeTag))]
internal sealed class RepeaterProvider : IRepeaterProvider
{
    private readonly ISpaceObjectCloneService _cloneService;
    private readonly IProductInstanceComparer _productInstanceComparer;

    /// <summary>
    /// Both collaborators are guard-checked; the comparer is used only by the instance lookup, and
    /// the clone service only by instance-based creation.
    /// </summary>
    public RepeaterProvider(ISpaceObjectCloneService cloneService, IProductInstanceComparer productInstanceComparer)
    {
        Argument.IsNull(productInstanceComparer);
        Argument.IsNull(cloneService);

        _cloneService = cloneService;
        _productInstanceComparer = productInstanceComparer;
    }

    /// <summary>
    /// Returns the first product whose IsRepeaterOf check passes using the injected comparer, with
    /// newRepeaterCreated false; otherwise it clones the instance into a new repeater and sets the
    /// flag true, so the caller knows the repository gained a product.
    /// </summary>
    public IProduct FindOrCreateRepeater(RepositoryWriteAccess access, IProductInstance repetitiveProduct,
        bool forceToBeSegment, out bool newRepeaterCreated)
    {
        Argument.IsNull(repetitiveProduct);

        foreach (var product in access.GetProducts().ToReadOnly())
        {
            if (product.IsRepeaterOf(repetitiveProduct, _productInstanceComparer))
            {
                newRepeaterCreated = false;
                return product;
            }
        }

        newRepeaterCreated = true;
        return CreateRepeater(access, repetitiveProduct, forceToBeSegment);
    }

    /// <summary>
    /// Runs the same search as the instance overload but uses the product-level IsRepeaterOf
    /// without the comparer; on a miss it creates the repeater through the public CreateRepeater,
    /// which adds a new instance of the product rather than a clone.
    /// </summary>
    public IProduct FindOrCreateRepeater(RepositoryWriteAccess access, IProduct repetitiveProduct,
        bool forceToBeSegment, out bool newRepeaterCreated)
    {
        Argument.IsNull(repetitiveProduct);

        foreach (var product in access.GetProducts().ToReadOnly())
        {
            if (product.IsRepeaterOf(repetitiveProduct))
            {
                newRepeaterCreated = false;
                return product;
            }
        }

        newRepeaterCreated = true;
        return CreateRepeater(access, repetitiveProduct, forceToBeSegment);
    }

    /// <summary>
    /// Always creates a new repeater, even if one already exists. The name is derived from the
    /// product name and made unique, and the repetitive product enters the repeater as a freshly
    /// created instance before the families are filled.
    /// </summary>
    public IProduct CreateRepeater(RepositoryWriteAccess access, IProduct repetitiveProduct, bool forceToBeSegment)
    {
        Argument.IsNull(repetitiveProduct);

        string name = GetNewRepeaterName(access, repetitiveProduct.GetProductName());
        var repeater = access.NewNamedProduct(name);
        IProductInstance instance = repeater.NewProductInstance(repetitiveProduct);
        FillRepeaterProduct(repeater, instance, forceToBeSegment);
        return repeater;
    }

    /// <summary>
    /// This is an iterator, so nothing runs, including the null check, until the caller starts
    /// enumerating. Every matching product is yielded in the order GetProducts returns them,
    /// possibly none.
    /// </summary>
    public IEnumerable<IProduct> FindRepeaters(RepositoryWriteAccess access, IProduct repetitiveProduct)
    {
        Argument.IsNull(repetitiveProduct);

        foreach (var product in access.GetProducts().ToReadOnly())
        {
            if (product.IsRepeaterOf(repetitiveProduct))
            {
                yield return product;
            }
        }
    }

    /// <summary>
    /// Cloning copies the source instance into the model of the new repeater with an identity
    /// transformation, so its placement is unchanged.
    /// </summary>
    private IProduct CreateRepeater(RepositoryWriteAccess access, IProductInstance repetitiveProduct,
        bool forceToBeSegment)
    {
        string name = GetNewRepeaterName(access, repetitiveProduct.GetProductInstanceName());
        var repeater = access.NewNamedProduct(name);
        var sourceObjectInfo = new CloneSourceInfo(new ProductInstanceOrFamilyId(repetitiveProduct.Id), TransformationMatrix.Identity);
        var cloningInfo = new CloningMultipleObjectsInfo(
            ConstantList.Create(sourceObjectInfo), repeater.Id.ModelId);
        _cloneService.CloneObjects(access, cloningInfo);
        // The clone is taken to be the first nested instance of the just-created repeater; if
        // cloning produced none, creation aborts with an exception after the named product was
        // already created.
        var repeatingProduct = repeater.NestedInstances.FirstOrDefault();

        if (repeatingProduct is null)
        {
            throw new InvalidOperationException("Cloned instance of repetitive object not found");
        }

        FillRepeaterProduct(repeater, repeatingProduct, forceToBeSegment);
        return repeater;
    }

    /// <summary>
    /// The four families are added in order and the || chain short-circuits, so the first failed
    /// addition skips the rest and throws; the out values from the later calls are used only when
    /// all four succeed.
    /// </summary>
    private void FillRepeaterProduct(IProduct repeater, IProductInstance repeatingInstance, bool forceToBeSegment)
    {
        if (!repeater.TryAddPredefinedFamily(out ProductPredefinedFamily<ISpaceGraphicModel> spaceGraphicModel)
            || !repeater.TryAddPredefinedFamily(out ProductPredefinedFamily<IPrototype> prototypeFamily)
            || !repeater.TryAddPredefinedFamily(out ProductPredefinedFamily<IAxis> axisFamily)
            || !repeater.TryAddPredefinedFamily(out ProductPredefinedFamily<IRepeatAlongAxisParameters> repeatParametersFamily))
        {
            throw new InvalidOperationException("Unable to setup repeater");
        }

        SetDependencies(repeatingInstance, prototypeFamily, axisFamily, repeatParametersFamily, forceToBeSegment);
    }

    private static void SetDependencies(IProductInstance repeatingInstance,
        ProductPredefinedFamily<IPrototype> prototypeFamily, ProductPredefinedFamily<IAxis> axisFamily,
        ProductPredefinedFamily<IRepeatAlongAxisParameters> repeatParametersFamily, bool forceToBeSegment)
    {
        // The repeated instance must already carry a space graphic family, since every branch
        // writes its Transformation formula.
        if (!repeatingInstance.TryGetPredefinedFamily(out ProductInstancePredefinedFamily<ISpaceGraphicModel> spaceGraphicFamily))
        {
            throw new InvalidOperationException("Unable to setup instance of repetitive product");
        }

        var axisFamilyPresence = axisFamily.AsPresence();
        var repeatParametersFamilyPresence = repeatParametersFamily.AsPresence();

        // The branch is chosen by the instance: a linear volume family wins regardless of
        // forceToBeSegment, so forceToBeSegment matters only for instances without one. Example: a
        // volume-less instance with forceToBeSegment true gets segment formulas, and with false
        // gets point formulas.
        if (repeatingInstance.TryGetPredefinedFamily(out ProductInstancePredefinedFamily<ILinearVolume> volumeFamily))
        {
            SetDependenciesForSegmentsWithLinearVolume(spaceGraphicFamily, prototypeFamily,
                axisFamilyPresence, repeatParametersFamily, volumeFamily);
        }
        else if (forceToBeSegment)
        {
            SetDependenciesForSegmentsWithoutLinearVolume(spaceGraphicFamily, prototypeFamily,
                axisFamilyPresence, repeatParametersFamily);
        }
        else
        {
            SetDependenciesForPointObjects(spaceGraphicFamily, prototypeFamily,
                axisFamilyPresence, repeatParametersFamilyPresence);
        }
    }

    private static void SetDependenciesForPointObjects(ProductInstancePredefinedFamily<ISpaceGraphicModel> spaceGraphicFamily,
        ProductPredefinedFamily<IPrototype> prototypeFamily,
        ProductDescriptionDeclarations.Presence<IAxis> axisFamilyPresence,
        ProductDescriptionDeclarations.Presence<IRepeatAlongAxisParameters> repeatParametersFamilyPresence)
    {
        // For point objects, the instance transformation and the prototype instance count are both
        // formulas over the axis and repeat parameters presences only.
        spaceGraphicFamily.EditableFacade().SetFormulaValue(
            s => s.Transformation,
            axisFamilyPresence,
            repeatParametersFamilyPresence,
            TransformationOfPointInstanceExpression());

        prototypeFamily.EditableFacade().SetFormulaValue(
            p => p.InstancesCount,
            axisFamilyPresence,
            repeatParametersFamilyPresence,
            PointInstancesCountExpression());
    }

    private static void SetDependenciesForSegmentsWithoutLinearVolume(ProductInstancePredefinedFamily<ISpaceGraphicModel> spaceGraphicFamily,
        ProductPredefinedFamily<IPrototype> prototypeFamily,
        ProductDescriptionDeclarations.Presence<IAxis> axisFamilyPresence,
        ProductPredefinedFamily<IRepeatAlongAxisParameters> repeatParametersFamily)
    {
        // Here the repeat parameters presence is derived locally from the family, unlike the point
        // case, which receives it ready-made.
        var repeatParametersPresence = repeatParametersFamily.AsPresence();

        spaceGraphicFamily.EditableFacade().SetFormulaValue(
            s => s.Transformation,
            axisFamilyPresence,
            repeatParametersPresence,
            TransformationOfSegmentWithoutLinearVolumeExpression());

        prototypeFamily.EditableFacade().SetFormulaValue(
            p => p.InstancesCount,
            axisFamilyPresence,
            repeatParametersPresence,
            SegmentsCountExpression());
    }

    private static void SetDependenciesForSegmentsWithLinearVolume(ProductInstancePredefinedFamily<ISpaceGraphicModel> spaceGraphicFamily,
        ProductPredefinedFamily<IPrototype> prototypeFamily,
        ProductDescriptionDeclarations.Presence<IAxis> axisFamilyPresence,
        ProductPredefinedFamily<IRepeatAlongAxisParameters> repeatParametersFamily,
        ProductInstancePredefinedFamily<ILinearVolume> volumeFamily)
    {
        var repeatParametersPresence = repeatParametersFamily.AsPresence();
        var volumeFacade = volumeFamily.Facade();
        var linearVolumePresence = volumeFacade.AsPresence();
        var prototypePresence = prototypeFamily.AsPresence();

        // Unlike the other two cases, the transformation formula also takes the linear volume
        // presence as an input.
        spaceGraphicFamily.EditableFacade().SetFormulaValue(
            s => s.Transformation,
            axisFamilyPresence,
            repeatParametersPresence,
            linearVolumePresence,
            TransformationOfSegmentWithLinearVolumeExpression());

        prototypeFamily.EditableFacade().SetFormulaValue(
            p => p.InstancesCount,
            axisFamilyPresence,
            repeatParametersPresence,
            SegmentsCountExpression());

        // DistanceBetweenElements is bound to the volume's Length, so the spacing of repeated
        // segments is driven by that length rather than set independently.
        repeatParametersFamily.EditableFacade().SetValueDependent(
            r => r.DistanceBetweenElements,
            volumeFacade,
            volume => volume.Length);

        // The volume gets two formulas: IsLastElement over the prototype presence, and
        // TargetLength over the axis and repeat parameters presences.
        volumeFamily.EditableFacade().SetFormulaValue(
            volume => volume.IsLastElement,
            prototypePresence,
            IsLastSegmentExpression());

        volumeFamily.EditableFacade().SetFormulaValue(
            l => l.TargetLength,
            axisFamilyPresence,
            repeatParametersPresence,
            SegmentLengthExpression());
    }

    private static string GetNewRepeaterName(RepositoryWriteAccess access, string componentName)
    {
        // Existing names go into a set for constant-time lookups; duplicates collapse, and the
        // default string comparison is case-sensitive.
        var names = access.GetProducts().Select(p => p.GetProductName()).ToImmutableHashSet();
        string candidate = Strings.RepeaterProductName(componentName);

        if (!names.Contains(candidate))
        {
            return candidate;
        }

        // Numbering starts at 2, so if the plain name and the name for number 2 are both taken,
        // the loop returns the name built for number 3. If the loop ends without finding a free
        // name, the unnumbered candidate is returned.
        for (int number = 2; number < int.MaxValue; number++)
        {
            string candidateWithNumber = Strings.RepeaterProductNameWithNumber(number, componentName);
            if (!names.Contains(candidateWithNumber))
            {
                return candidateWithNumber;
            }
        }

        return candidate;
    }
}
