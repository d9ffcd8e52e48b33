using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.ObjectsProperties;
using Galmeria.ModelsRepository.Products;
using Nanosoft.Common.BIM.ValueObjects;
using Nanosoft.Common.InternationalSystemOfUnits;

namespace Galmeria.Repeater
{
    internal interface IProductInstanceComparer
    {
        bool AreProductInstancesEqual(
            IProductInstance leftProductInstance,
            IProductInstance rightProductInstance);
    }
}
