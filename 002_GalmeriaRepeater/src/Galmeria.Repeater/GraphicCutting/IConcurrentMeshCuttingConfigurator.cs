/*
 * Extends the graphic cutting contract with a second overload that configures from axis and
 * repeat-along-axis parameter families.
 */
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Galmeria.ModelsRepository.Products;
using System.Diagnostics.CodeAnalysis;

namespace Galmeria.Repeater.GraphicCutting
{
    public interface IConcurrentMeshCuttingConfigurator : IConcurrentGraphicCuttingConfigurator
    {
        /// <summary>
        /// Takes no write access, unlike the inherited overload. The error follows the same rule:
        /// possibly null only on success.
        /// </summary>
        bool TryConfigure(
            IProductInstance graphicProductInstance,
            ProductPredefinedFamily<IAxis> axisFamily,
            ProductPredefinedFamily<IRepeatAlongAxisParameters> repeatParamsFamily,
            [MaybeNullWhen(true)] out string error);
    }
}
