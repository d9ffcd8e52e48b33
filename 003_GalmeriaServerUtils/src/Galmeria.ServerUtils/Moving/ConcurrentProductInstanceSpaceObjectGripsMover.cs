/*
 * Handles a grip move on a product instance. It acts only when every moved grip is a transform
 * grip: it composes the move onto the instance's current transformation matrix, then tries to
 * attach the instance to a connection point, and failing that, to cut it into a trace. The trace
 * cut is tried only when no connection was adjusted. Whichever step succeeds, the
 * connection-to-trace handlers run for the moved instance and the top instance it was attached to.
 * Grip lists with any other mode are ignored entirely.
 */
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.Graph.Adjusting;
using Galmeria.ModelsRepository.Products;
using Galmeria.ServerUtils.Trace;
using Galmeria.ServerUtils.Trace.ConnectToTraceHandler;
using Prisarix.Collections.WriteProtected.Constant.List;
using Prisarix.Collections.WriteProtected.ReadOnly.List;
using Prisarix.Common.ValueObjects.Common;

namespace Galmeria.ServerUtils.Moving;

[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
internal sealed class ConcurrentProductInstanceSpaceObjectGripsMover : IConcurrentProductInstanceSpaceObjectGripsMover {
    private readonly IConcurrentProductInstanceTransformer _productInstanceTransformer;
    private readonly IConcurrentConnectionPointInstanceAdjuster _connectionAdjuster;
    private readonly IConcurrentTraceCutter _traceCutter;
    private readonly IConcurrentConnectionToTraceHandlerAggregator _connectionToTraceHandlerAggregator;

    public ConcurrentProductInstanceSpaceObjectGripsMover(IConcurrentConnectionPointInstanceAdjuster connectionAdjuster, IConcurrentTraceCutter traceCutter, IConcurrentConnectionToTraceHandlerAggregator connectionToTraceHandlerAggregator, IConcurrentProductInstanceTransformer productInstanceTransformer) {
        Guard.ThrowIf.Argument.IsNull(productInstanceTransformer);
        Guard.ThrowIf.Argument.IsNull(connectionAdjuster);
        Guard.ThrowIf.Argument.IsNull(traceCutter);
        Guard.ThrowIf.Argument.IsNull(connectionToTraceHandlerAggregator);
        _connectionAdjuster = connectionAdjuster;
        _traceCutter = traceCutter;
        _connectionToTraceHandlerAggregator = connectionToTraceHandlerAggregator;
        _productInstanceTransformer = productInstanceTransformer;
    }

    public void GripMoved(RepositoryWriteAccess repositoryAccess, ProductInstanceId instanceId, ViewId viewId, ConstantList<InstanceGrip> grips, TransformationMatrix transform) {
        // A default-valued grip list struct is rejected here; repositoryAccess and instanceId are
        // passed on without checks.
        Guard.ThrowIf.Argument.IsStructNotInitialized(grips.IsValid, nameof(grips));
        Guard.ThrowIf.Argument.IsNull(transform);

        // The property pattern is false for a null grip as well as for any other mode, so a single
        // such entry skips the whole move.
        if (grips.All(x => x is { Mode: GripMode.Transform }))
        {
            GripTransformMoved(repositoryAccess, instanceId, viewId, grips, transform);
        }
    }

    private void GripTransformMoved(RepositoryWriteAccess repositoryAccess, ProductInstanceId productInstanceId, ViewId viewId, ReadOnlyList<InstanceGrip> grips, TransformationMatrix transform) {
        var instance = repositoryAccess.GetProductInstance(productInstanceId);
        // The current matrix is read through the transformer's read-only overload, before anything
        // is written.
        var oldTransform = _productInstanceTransformer.GetTransformationMatrix(instance.AsReadOnly());
        // The move is left-multiplied onto the existing placement: with an old translation of
        // (1,0,0) and a move of (0,2,0), the stored matrix translates by (1,2,0). This write
        // happens before the connection and trace steps run.
        _productInstanceTransformer.SetTransformationMatrix(instance, transform * oldTransform);

        if (_connectionAdjuster.TryAdjustConnection(repositoryAccess, productInstanceId, grips,
                out var adjustedToInstance))
        {
            // The early return keeps an instance that was connected from also being cut into a
            // trace.
            _connectionToTraceHandlerAggregator.ApplyAll(repositoryAccess, productInstanceId, adjustedToInstance.GetTopInstanceId());
            return;
        }
        // The trace cut receives the raw move transform, not the composed matrix stored above.
        if (_traceCutter.TryIncutObjectToTrace(repositoryAccess, productInstanceId, viewId, grips, transform, out var identifier))
        {
            // The trace branch's top instance id is converted with AsUntyped before being passed
            // to the aggregator; the connection branch passes its id as returned.
            _connectionToTraceHandlerAggregator.ApplyAll(repositoryAccess, productInstanceId, identifier.GetTopInstanceId().AsUntyped());
        }
    }
}
