/*
 * Supplies the pre-move owner matrix for element graphic symbols whose size follows the distance
 * between connection points. For such a symbol, it reads the product instance hidden behind it and
 * transforms that instance's connection points by the instance's current transformation. The
 * points are then handed to the resize provider to get a center transformation, which becomes the
 * additional parameters. Any symbol that is not in that mode, or whose instance or center
 * transformation cannot be obtained, gets the base class result instead.
 */
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelRepository.CommonFamilyHelpers.GraphicSymbols;
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.SpaceModel;
using Prisarix.Collections.WriteProtected.Constant.List;
using Prisarix.Common;
using Prisarix.Common.InternationalSystemOfUnits;
using Prisarix.Common.ValueObjects.Common;

namespace Galmeria.ServerUtils.Moving.DependencyProviders
{
	[InstancePerRequest(typeof(IProjectLifetimeTag))]
    internal sealed class ElementGraphicSymbolMovedFamilyDependencyProvider : GraphicSymbolMovedFamilyDependencyProvider<IElementGraphicSymbol>
    {
        private readonly IConcurrentGraphicSymbolResizeToMatchConnectionPointsTransformationProvider _concurrentGraphicSymbolTransformationProvider;
        private readonly IConcurrentProductInstanceTransformationProvider _instanceTransformationProvider;

        /// <summary>
        /// The same instance transformation provider goes to the base class and is also kept here.
        /// The override below reads the hidden instance's transformation through it.
        /// </summary>
        public ElementGraphicSymbolMovedFamilyDependencyProvider(IConcurrentProductInstanceTransformationProvider instanceTransformationProvider,
            IConcurrentGraphicSymbolResizeToMatchConnectionPointsTransformationProvider concurrentGraphicSymbolTransformationProvider) : base(instanceTransformationProvider)
        {
            Guard.ThrowIf.Argument.IsNull(concurrentGraphicSymbolTransformationProvider, nameof(concurrentGraphicSymbolTransformationProvider));
            Guard.ThrowIf.Argument.IsNull(instanceTransformationProvider, nameof(instanceTransformationProvider));

            _instanceTransformationProvider = instanceTransformationProvider;
            _concurrentGraphicSymbolTransformationProvider = concurrentGraphicSymbolTransformationProvider;
        }

        protected override MovedObjectAdditionalParameters GetMovedObjectAdditionalParameters(IRepositoryReadAccess connection,
            IElementGraphicSymbol facade, ProductInstanceId boundProductInstanceId)
        {
            Guard.ThrowIf.Argument.IsNull(facade, nameof(facade));

			Guard.ThrowIf.Argument.IsNull(connection, nameof(connection));

            // The special path needs all of the following: ResizeToFit is set, the resize mode is
            // ConnectionPointDistance, and the hidden object resolves to a product instance in the
            // repository. Failing any one of them falls back to the base parameters.
            if (facade is null || !facade.ResizeToFit || facade.ResizeMode != GraphicSymbolResizeMode.ConnectionPointDistance ||
                !connection.TryGetProductInstance(facade.HiddenObjectId, out var productInstance))
                return base.GetMovedObjectAdditionalParameters(connection, facade, boundProductInstanceId);

            // The connection points are placed in the instance's current transformation before the
            // center is computed. The first out value is discarded, and only the transformation is
            // wrapped as the InitialOwnerMatrix.
            if (_concurrentGraphicSymbolTransformationProvider.TryGetConnectionPointsCenterTransformation(ConnectionPointsProvider.GetConnectionPointsOfProductInstance(productInstance!,
                    _instanceTransformationProvider.GetProductInstanceTransformation(connection, facade.HiddenObjectId)),
                out _, out var transformation))
                return new MovedObjectAdditionalParameters(transformation);

            // Reached when no center transformation can be built from the connection points.
            return base.GetMovedObjectAdditionalParameters(connection, facade, boundProductInstanceId);
        }
    }
}
