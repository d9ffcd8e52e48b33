using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.Products;
using Nanosoft.Common.ValueObjects.Common;

namespace Galmeria.Repeater
{
    public interface IConcurrentRepeaterConfigurator
    {
        void SetupRepeaterTransformation(IFamilyComposition repeatingProduct, TransformationMatrix productTransformation, 
            IAxis productAxis, IProductInstance repeaterInstance);
    }
}
