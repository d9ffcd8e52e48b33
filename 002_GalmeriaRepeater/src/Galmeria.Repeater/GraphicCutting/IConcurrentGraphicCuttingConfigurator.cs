/*
 * Declares the contract for configuring a graphic product instance for cutting from a linear
 * volume family, through repository write access.
 */
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Galmeria.ModelsRepository.Products;
using System.Diagnostics.CodeAnalysis;

namespace Galmeria.Repeater.GraphicCutting
{
    public interface IConcurrentGraphicCuttingConfigurator
    {
        /// <summary>
        /// When this returns false, error holds a message; when it returns true, error may be null.
        /// </summary>
        bool TryConfigure(
            RepositoryWriteAccess access,
            IProductInstance graphicProductInstance,
            ProductPredefinedFamily<ILinearVolume> volumeFamily,
            [MaybeNullWhen(true)] out string error);
    }
}
