/*
 * Builds trace descriptions that pair a product or product instance id with a TraceGeometry. The
 * public entry points check their arguments and go through a shared generic
 * TryGetTraceDescription. A factory delegate passed to it picks whether a product or an instance
 * description is built. GetTraceInstanceDescriptions walks an instance tree in preorder and
 * collects every instance that yields a description, without descending below it. The static
 * helpers read a surface width and height from a symmetrical linear-volume prototype, and they
 * assemble the geometry from two connection points.
 */
using System.Diagnostics.CodeAnalysis;
using Galmeria.Geometry;
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.Products;
using Galmeria.ModelsRepository.SpaceModel;

namespace Galmeria.RouteTrace
{
    [InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
    internal sealed partial class ConcurrentTraceDescriptionProvider : IConcurrentTraceDescriptionProvider
    {
        private readonly IConcurrentConnectionPointInstanceFromRepositoryProvider _connectionPointInstanceProvider;
        private readonly IProductTraverser _productTraverser;

        public ConcurrentTraceDescriptionProvider(IConcurrentConnectionPointInstanceFromRepositoryProvider connectionPointInstanceProvider,
            IProductTraverser productTraverser)
        {
            Guard.ThrowIf.Argument.IsNull(connectionPointInstanceProvider);
            Guard.ThrowIf.Argument.IsNull(productTraverser);

            _connectionPointInstanceProvider = connectionPointInstanceProvider;
            _productTraverser = productTraverser;
        }

        /// <summary>
        /// Loads the product with ObjectAccessStrategy.Concurrent and returns false with result
        /// null when the id does not resolve.
        /// </summary>
        public bool TryGetTraceProductDescription(ModelId productId, IRepositoryReadAccess readAccess,
            [MaybeNullWhen(false)] out TraceProductDescription result)
        {
            Guard.ThrowIf.Argument.IsNull(readAccess);

            result = null;
            if (!readAccess.TryGetProduct(productId, out var product, ObjectAccessStrategy.Concurrent))
            {
                return false;
            }

            return TryGetTraceProductDescription(product, readAccess, out result);
        }

        public bool TryGetTraceProductDescription(IReadOnlyProduct product, IRepositoryReadAccess readAccess,
            [MaybeNullWhen(false)] out TraceProductDescription result)
        {
            Guard.ThrowIf.Argument.IsNull(product);
            Guard.ThrowIf.Argument.IsNull(readAccess);

            return TryGetTraceDescription(product, readAccess, CreateTraceProductDescription, out result);
        }

        public bool TryGetTraceInstanceDescription(IReadOnlyProductInstance productInstance, IRepositoryReadAccess readAccess,
            [MaybeNullWhen(false)] out TraceInstanceDescription result)
        {
            Guard.ThrowIf.Argument.IsNull(productInstance);
            Guard.ThrowIf.Argument.IsNull(readAccess);

            return TryGetTraceDescription(productInstance, readAccess, CreateTraceInstanceDescription, out result);
        }

        /// <summary>
        /// This public path runs the traversal without cancellation checks.
        /// </summary>
        public List<TraceInstanceDescription> GetTraceInstanceDescriptions(IReadOnlyProductInstance productInstance,
            IRepositoryReadAccess readAccess)
        {
            Guard.ThrowIf.Argument.IsNull(productInstance);
            Guard.ThrowIf.Argument.IsNull(readAccess);

            return GetTraceInstanceDescriptionsInternal(productInstance, readAccess, supportCancellation: false);
        }


        /// <summary>
        /// When a node yields a trace, its subtree is skipped, so traces nested inside a trace are
        /// not returned separately. Other nodes let the traversal continue into their children.
        /// Each visited node is cast to IReadOnlyProductInstance, so a node of another kind would
        /// throw.
        /// </summary>
        private List<TraceInstanceDescription> GetTraceInstanceDescriptionsInternal(IReadOnlyProductInstance productInstance,
            IRepositoryReadAccess readAccess, bool supportCancellation)
        {
            var traceInstances = new List<TraceInstanceDescription>();
            _productTraverser.PreorderTraversal(productInstance, node =>
            {
                if (supportCancellation)
                {
                    // With cancellation enabled, the check runs on every visited node, so a long
                    // traversal can be stopped by the exception the read access throws.
                    readAccess.ThrowIfCancellationRequested();
                }

                if (TryGetTraceInstanceDescription((IReadOnlyProductInstance)node, readAccess, out var traceResult))
                {
                    traceInstances.Add(traceResult);
                    return PreOrderTraverseControlFlowStatement.SkipSubtree;
                }

                return PreOrderTraverseControlFlowStatement.Continue;
            });
            return traceInstances;
        }

        /// <summary>
        /// Returns (null, null) unless the composition has predefined axis, prototype and
        /// repeat-along-axis families and its first nested instance exposes a symmetrical
        /// ILinearVolume facade. In that case it returns the facade's InWidth and InHeight.
        /// </summary>
        private static (Length? inWidth, Length? inHeight) GetSurfaceProfile(IReadOnlyProductInstanceComposition product)
        {
            Length? surfaceWidth = null;
            Length? surfaceHeight = null;

            if (!product.ContainsPredefinedFamilies<IAxis>() ||
                !product.ContainsPredefinedFamilies<IPrototype>() ||
                !product.ContainsPredefinedFamilies<IRepeatAlongAxisParameters>())
            {
                return (surfaceWidth, surfaceHeight);
            }

            // Only the first nested instance is examined as the prototype.
            var prototypeInstance = product.NestedInstances.FirstOrDefault();
            if (prototypeInstance is null || !prototypeInstance.TryGetPredefinedFacade(out ILinearVolume? facade) ||
                !facade.IsSymmetrical())
            {
                return (surfaceWidth, surfaceHeight);
            }

            surfaceWidth = facade.InWidth;
            surfaceHeight = facade.InHeight;
            return (surfaceWidth, surfaceHeight);
        }

        /// <summary>
        /// The points are paired by position, first with first and second with second, so swapping
        /// the matrices can change the answer.
        /// </summary>
        private static bool AreLinearVolumePointsOnConnectionPointPlanes(Position3D firstPoint, Position3D secondPoint,
            TransformationMatrix firstConnectionMatrix, TransformationMatrix secondConnectionMatrix) =>
            firstPoint.IsOnPlane(firstConnectionMatrix) && secondPoint.IsOnPlane(secondConnectionMatrix);

        /// <summary>
        /// The geometry runs from the first connection's position to the second's and keeps both
        /// connection points and the surface sizes. The factory alone decides which description
        /// type is returned.
        /// </summary>
        private static TTraceDescription CreateTraceProductDescriptionForLinearVolume<TProductInstanceComposition, TTraceDescription>(
            TraceDescriptionFactory<TProductInstanceComposition, TTraceDescription> factory, TProductInstanceComposition productInstanceComposition,
            in ConnectionPointParameters firstConnection,
            in ConnectionPointParameters secondConnection, Length surfaceWidth, Length surfaceHeight)
            where TProductInstanceComposition : IReadOnlyProductInstanceComposition where TTraceDescription : class
        {
            var traceGeometry = new TraceGeometry(firstConnection.Position, secondConnection.Position,
                firstConnection, secondConnection, surfaceWidth, surfaceHeight);
            return factory(productInstanceComposition, traceGeometry);
        }

        private static TraceInstanceDescription CreateTraceInstanceDescription(IReadOnlyProductInstance productInstance,
            TraceGeometry geometry) =>
            new TraceInstanceDescription(productInstance.Id, geometry);

        private static TraceProductDescription CreateTraceProductDescription(IReadOnlyProduct product, TraceGeometry geometry) =>
            new TraceProductDescription(product.Id, geometry);

        /// <summary>
        /// The input is contravariant and the output covariant, so one generic path can build both
        /// product and instance descriptions.
        /// </summary>
        private delegate TTraceDescription TraceDescriptionFactory<in TProductInstanceComposition, out TTraceDescription>(
            TProductInstanceComposition productInstanceComposition, TraceGeometry geometry)
            where TProductInstanceComposition : IReadOnlyProductInstanceComposition
            where TTraceDescription : class;
    }
}
