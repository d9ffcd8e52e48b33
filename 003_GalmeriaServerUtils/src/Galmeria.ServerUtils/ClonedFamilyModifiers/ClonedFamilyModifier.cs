/*
 * Gives cloned-family modifiers a typed base class: the public untyped entry point checks its
 * arguments, converts the family to PredefinedFamily<TFamily>, and passes it to the subclass's
 * typed override. The generic argument also supplies BaseSupportingFamilyType.
 */
using System;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Galmeria.ModelsRepository.Products;
using Galmeria.ServerUtils.FamilyTransformationAccessors;

namespace Galmeria.ServerUtils.ClonedFamilyModifiers
{
    internal abstract class ClonedFamilyModifier<TFamily> : IClonedFamilyModifier where TFamily : class, IPredefinedFamilyFacade
    {
        /// <summary>
        /// Subclasses implement only this typed overload; the base has already rejected null
        /// arguments before it is called.
        /// </summary>
        protected abstract void ModifyClonedFamily(PredefinedFamily<TFamily> clonedFamily, IProduct destinationProduct);

        /// <summary>
        /// Reports TFamily itself, so each subclass advertises the family interface it was declared
        /// with.
        /// </summary>
        public Type BaseSupportingFamilyType => typeof(TFamily);

        public void ModifyClonedFamily(IPredefinedFamily clonedFamily, IProduct destinationProduct)
        {
            // The product is checked before the family, so when both are null the error names
            // destinationProduct.
            Guard.ThrowIf.Argument.IsNull(destinationProduct);
            Guard.ThrowIf.Argument.IsNull(clonedFamily);

            ModifyClonedFamily(clonedFamily.AsPredefined<TFamily>(), destinationProduct);
        }
    }
}
