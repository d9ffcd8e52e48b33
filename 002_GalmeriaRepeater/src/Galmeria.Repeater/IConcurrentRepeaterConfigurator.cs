/*
 * Declares one operation that sets up a repeater instance's transformation from a repeating
 * product, its transformation matrix and its axis.
 */
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.Products;
using Prisarix.Common.ValueObjects.Common;

namespace Galmeria.Repeater
{
    public interface IConcurrentRepeaterConfigurator
    {
        void SetupRepeaterTransformation(IFamilyComposition repeatingProduct, TransformationMatrix productTransformation, 
            IAxis productAxis, IProductInstance repeaterInstance);
    }
}
