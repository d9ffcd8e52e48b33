/*
 * Holds the destination view of a cloning run and answers whether the families being cloned belong
 * to it. DoesViewFamilyBelongToDestinationView caches its answer, and the other two methods assert
 * that the cached answer is true. Callers must therefore call it first and continue only when it
 * returned true. GetInstanceValuesToClone then narrows the view's current-context instance values
 * and opened fields down to one family.
 */
using Prisarix.Collections.WriteProtected.Constant.List;
using Prisarix.Collections.WriteProtected.ReadOnly.Dictionary;
using Prisarix.Collections.WriteProtected.ReadOnly.Set;
using Prisarix.Collections.WriteProtected.Extensions;
using Prisarix.StructLinq;
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.Cloning;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.DataProvider.Fields;
using Galmeria.ModelsRepository.Families;
using Galmeria.ModelsRepository.Objects;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Galmeria.ModelsRepository.Views;
using static Guard;

namespace Galmeria.ServerUtils.CloningPreprocessing;

internal sealed class ViewFamilyCloningContext
{
    /// <summary>
    /// Null until the first membership check; afterwards it holds that first answer.
    /// </summary>
    private bool? _viewsAreSame;

    internal ViewFamilyCloningContext(IProductView destinationView)
    {
        DestinationView = destinationView;
    }

    internal IProductView DestinationView { get; }

    internal IEnumerable<ReadOnlyViewPredefinedFamily<TViewFamily>> GetSourcePredefinedFamilies<TViewFamily>()
        where TViewFamily : class, IViewDocumentFamily, IMultipleFamilyFacade
    {
        ThrowIf.Field.IsNull(DestinationView, nameof(DestinationView));
        ThrowIf.Invariant.Failed(_viewsAreSame == true, "Source and destination views are different");

        return DestinationView.AsReadOnly().GetPredefinedFamilies<TViewFamily>();
    }

    /// <summary>
    /// Checks whether the view family belongs to destination document.
    /// </summary>
    internal bool DoesViewFamilyBelongToDestinationView(ReadOnlyViewFamily sourceViewFamily)
    {
        // Once cached, the answer is returned for every later argument, so it reflects only the
        // first family checked.
        if (_viewsAreSame is { } viewsAreSame)
        {
            return viewsAreSame;
        }

        ThrowIf.Field.IsNull(DestinationView, nameof(DestinationView));

        // Template-derived ids encode the view they were derived in. Membership then means that
        // view id equals the destination view's id.
        if (Galmeria.ModelsRepository.BasicData.FamilyByTemplateIdProvider.IsFamilyByTemplate(sourceViewFamily.Id))
        {
            //Family derives from template and can be cloned only if derived from this view's family.
            var templateViewId =
                Galmeria.ModelsRepository.BasicData.FamilyByTemplateIdProvider.GetCurrentViewId(sourceViewFamily.Id);

            _viewsAreSame = DestinationView.Id == templateViewId;
        }
        else
        {
            //Just check if the current view has such family. Id may differ since it can be new product instance cloned from another model. 
            _viewsAreSame = DestinationView.Families.Any(f => f.Equals(sourceViewFamily));
        }

        return _viewsAreSame.Value;
    }

    internal InstanceValuesToClone GetInstanceValuesToClone(FamilyId targetFamilyId)
    {
        ThrowIf.Field.IsNull(DestinationView, nameof(DestinationView));
        ThrowIf.Invariant.Failed(_viewsAreSame == true, "_viewsAreSame != true");
        
        // Both reads come from the view's object reflection for the current context. Entries for
        // other families are filtered out by FamilyId below.
        ReadOnlyDictionary<InstanceFieldId, IDataField> currentContextInstanceValues =
            DestinationView.GetObjectReflection().GetCurrentContextInstanceValues();

        ReadOnlySet<InstanceFieldId> currentContextOpenedFields =
            DestinationView.GetObjectReflection().GetCurrentContextOpenedFields();

        var instanceValues =
            currentContextInstanceValues
                .Where(pair => pair.Key.FamilyId == targetFamilyId)
                .Select(pair => new InstanceValue(pair.Key, pair.Value))
                .ToConstantList();

        var openedFieldsIds =
            currentContextOpenedFields
                .Where(i => i.FamilyId == targetFamilyId)
                .ToConstantList();

        // The result carries the view twice, once read-only and once as is, together with the
        // family's values and opened field ids. Either list may be empty.
        return new InstanceValuesToClone(
            DestinationView.AsReadOnly(),
            DestinationView,
            instanceValues,
            openedFieldsIds
        );
    }
}
