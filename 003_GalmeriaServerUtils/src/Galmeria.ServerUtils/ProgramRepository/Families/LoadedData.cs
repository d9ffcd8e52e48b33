/*
 * Holds the result of a load, which carries either family data or product model ids. Each factory
 * fills one list and leaves the other empty, and Empty leaves both empty. ApplyForAllData visits
 * each family's facade id and then each product id, passing a caller-supplied context so the
 * callbacks need not capture state.
 */
using System;
using Galmeria.ModelsRepository.DataProvider;
using Prisarix.Collections.WriteProtected.Constant.List;

namespace Galmeria.ServerUtils.ProgramRepository.Families;

internal readonly struct LoadedData {
    public static readonly LoadedData Empty = new(ConstantList<ProgramFamilyData>.Empty, ConstantList<ModelId>.Empty);

    private readonly ConstantList<ProgramFamilyData> _families;
    private readonly ConstantList<ModelId> _products;

    private LoadedData(ConstantList<ProgramFamilyData> families, ConstantList<ModelId> products) {
        _families = families;
        _products = products;
    }

    public static LoadedData CreateFromFamilies(ConstantList<ProgramFamilyData> families) {
        // A default-valued list struct is rejected, but an empty list is accepted.
        Guard.ThrowIf.Argument.IsStructNotInitialized(families.IsValid, nameof(families));
        return new LoadedData(families, ConstantList<ModelId>.Empty);
    }
    public static LoadedData CreateFromProducts(ConstantList<ModelId> productIds) {
        Guard.ThrowIf.Argument.IsStructNotInitialized(productIds.IsValid, nameof(productIds));
        return new LoadedData(ConstantList<ProgramFamilyData>.Empty, productIds);
    }

    /// <summary>
    /// Families are always visited before products. For values built by these factories, at most
    /// one of the two loops has items.
    /// </summary>
    public void ApplyForAllData<TContext>(Action<FamilyFacadeId, TContext> familyAction, Action<ModelId, TContext> productAction, TContext context) {
        Guard.ThrowIf.Argument.IsNull(productAction);
        Guard.ThrowIf.Argument.IsNull(familyAction);
        foreach (var family in _families)
        {
            familyAction(family.Data.FacadeId, context);
        }

        foreach (var productId in _products)
        {
            productAction(productId, context);
        }
    }
}
