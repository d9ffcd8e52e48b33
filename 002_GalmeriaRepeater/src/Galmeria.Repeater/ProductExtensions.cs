/*
 * Extension checks that tell whether a product is a repeater for a given product or product
 * instance. Both return false for non-repeaters and otherwise look only at the repeater's first
 * nested instance.
 */
using System.Linq;
using Galmeria.ModelsRepository.Products;
using Prisarix.Common.Guard;

namespace Galmeria.Repeater;

internal static class ProductExtensions
{
    public static bool IsRepeaterOf(this IProduct possibleRepeater, IProduct repetitiveProduct)
    {
        Guard.ThrowIf.Argument.IsNull(possibleRepeater, nameof(possibleRepeater));
        Guard.ThrowIf.Argument.IsNull(repetitiveProduct, nameof(repetitiveProduct));

        if (!possibleRepeater.IsRepeater())
        {
            return false;
        }

        // Matches on ProductId alone, so field values of the nested instance are not compared;
        // First() throws if NestedInstances is empty.
        return possibleRepeater.NestedInstances.First().Product.ProductId
            .Equals(repetitiveProduct.ProductId);
    }

    public static bool IsRepeaterOf(
        this IProduct possibleRepeater,
        IProductInstance repetitiveInstance,
        IProductInstanceComparer productInstanceComparer)
    {
        Guard.ThrowIf.Argument.IsNull(productInstanceComparer, nameof(productInstanceComparer));
        Guard.ThrowIf.Argument.IsNull(repetitiveInstance, nameof(repetitiveInstance));
        Guard.ThrowIf.Argument.IsNull(possibleRepeater, nameof(possibleRepeater));

        if (!possibleRepeater.IsRepeater())
        {
            return false;
        }

        var nestedInstance = possibleRepeater.NestedInstances.First();
        // The repetitive instance is passed as the left argument; the comparer also checks
        // instance field values, not just the product id.
        return productInstanceComparer.AreProductInstancesEqual(
            repetitiveInstance,
            nestedInstance);
    }
}
