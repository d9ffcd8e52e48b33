/*
 * Base for moved-family dependency providers of graphic symbols. It treats the symbol's
 * HiddenObjectId as the product instance the symbol is bound to. Derived classes inherit the rest
 * of the dependency handling from MovedFamilyWithBoundInstanceDependencyProvider.
 */
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.SpaceModel;
using Prisarix.Common;

namespace Galmeria.ServerUtils.Moving.DependencyProviders
{
    internal abstract class GraphicSymbolMovedFamilyDependencyProvider<T> : MovedFamilyWithBoundInstanceDependencyProvider<T>
        where T : class, IGraphicSymbol
    {
        protected GraphicSymbolMovedFamilyDependencyProvider(IConcurrentProductInstanceTransformationProvider instanceTransformationProvider) : base(
            instanceTransformationProvider)
        {
            Guard.ThrowIf.Argument.IsNull(instanceTransformationProvider, nameof(instanceTransformationProvider));
        }

        /// <summary>
        /// HiddenObjectId equal to ProductInstanceId.Empty means the symbol is bound to nothing. In
        /// that case the result is false with a default id. Any other id is returned as is with
        /// true.
        /// </summary>
        protected override bool TryGetBoundProductInstanceId(T facade, out ProductInstanceId productInstanceId)
        {
            Guard.ThrowIf.Argument.IsNull(facade, nameof(facade));

            var id = facade.HiddenObjectId;

            if (id == ProductInstanceId.Empty)
            {
                productInstanceId = new ProductInstanceId();

                return false;
            }
            else
            {
                productInstanceId = id;

                return true;
            }
        }
    }
}
