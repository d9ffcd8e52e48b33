/*
 * Declares the contract for adjusting a cloned family for its destination product. Through
 * IFamilyAccessor, each implementation also reports which family type it handles.
 */
using Galmeria.ModelsRepository.PredefinedFamilies;
using Galmeria.ModelsRepository.Products;
using Galmeria.ServerUtils.FamilyTransformationAccessors;

namespace Galmeria.ServerUtils.ClonedFamilyModifiers
{
    internal interface IClonedFamilyModifier : IFamilyAccessor
    {
        void ModifyClonedFamily(IPredefinedFamily clonedFamily, IProduct destinationProduct);
    }
}
