/*
 * Declares an internal equality check between two product instances, returning true when the
 * implementation judges them equal.
 */
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.ObjectsProperties;
using Galmeria.ModelsRepository.Products;
using Prisarix.Common.BIM.ValueObjects;
using Prisarix.Common.InternationalSystemOfUnits;

namespace Galmeria.Repeater
{
    internal interface IProductInstanceComparer
    {
        bool AreProductInstancesEqual(
            IProductInstance leftProductInstance,
            IProductInstance rightProductInstance);
    }
}
