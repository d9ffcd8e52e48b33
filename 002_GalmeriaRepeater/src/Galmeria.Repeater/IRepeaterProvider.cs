/*
 * Declares how repeater products are found, created or both for a repetitive product or product
 * instance, with every operation going through repository write access.
 */
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.Products;
using System.Collections.Generic;

namespace Galmeria.Repeater
{
    public interface IRepeaterProvider
    {
        /// <summary>
        /// newRepeaterCreated reports whether the returned repeater was created by this call rather
        /// than found.
        /// </summary>
        IProduct FindOrCreateRepeater(
            RepositoryWriteAccess access, 
            IProductInstance repetitiveProduct,
            bool forceToBeSegment,
            out bool newRepeaterCreated);

        /// <summary>
        /// Same as above, but starting from a product instead of a product instance.
        /// </summary>
        IProduct FindOrCreateRepeater(
            RepositoryWriteAccess access,
            IProduct repetitiveProduct,
            bool forceToBeSegment,
            out bool newRepeaterCreated);
        
        IProduct CreateRepeater(
            RepositoryWriteAccess access, 
            IProduct repetitiveProduct,
            bool forceToBeSegment);

        /// <summary>
        /// Returns the repeaters found for the given product without creating any.
        /// </summary>
        IEnumerable<IProduct> FindRepeaters(
            RepositoryWriteAccess access, 
            IProduct repetitiveProduct);
    }
}
