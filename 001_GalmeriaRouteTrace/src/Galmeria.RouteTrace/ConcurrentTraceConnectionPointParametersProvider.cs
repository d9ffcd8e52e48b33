/*
 * Finds where a target position attaches to a product instance and returns it as
 * TraceConnectionPointParameters. It first asks the trace description provider for the traces
 * under the instance and tries them in the order given. For a trace, the match can be a fixed
 * connection point, a point that slides along the trace's segment, or just a position on the
 * trace's surface. Only when no trace matches does it fall back to the instance's own connection
 * points, compared by position within Meter.Epsilon. Both injected providers are held read-only,
 * and every lookup goes through the caller's IRepositoryReadAccess.
 */
using System.Diagnostics.CodeAnalysis;
using Galmeria.Geometry;
using Galmeria.Geometry.Axes;
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.Products;
using Galmeria.ModelsRepository.SpaceModel;

namespace Galmeria.RouteTrace
{
    [InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
    internal sealed class ConcurrentTraceConnectionPointParametersProvider : IConcurrentTraceConnectionPointParametersProvider
    {
        private readonly IConcurrentTraceDescriptionProvider _traceDescriptionProvider;
        private readonly IConcurrentConnectionPointInstanceFromRepositoryProvider _connectionPointInstanceProvider;

        public ConcurrentTraceConnectionPointParametersProvider(IConcurrentTraceDescriptionProvider traceDescriptionProvider,
            IConcurrentConnectionPointInstanceFromRepositoryProvider connectionPointInstanceProvider)
        {
            Guard.ThrowIf.Argument.IsNull(traceDescriptionProvider);
            Guard.ThrowIf.Argument.IsNull(connectionPointInstanceProvider);

            _traceDescriptionProvider = traceDescriptionProvider;
            _connectionPointInstanceProvider = connectionPointInstanceProvider;
        }

        /// <summary>
        /// Returns false, with result null, when the id is unknown or when neither a trace nor a
        /// connection point of the instance matches the target.
        /// </summary>
        public bool TryGetConnectionPointForProductInstance(IRepositoryReadAccess readAccess,
            ProductInstanceId productInstanceId, Position3D targetPosition, [MaybeNullWhen(false)] out TraceConnectionPointParameters result)
        {
            Guard.ThrowIf.Argument.IsNull(readAccess);

            result = null;
            if (!readAccess.TryGetProductInstance(productInstanceId, out var productInstance))
            {
                return false;
            }
            // A match from a trace takes precedence, so the direct connection-point lookup runs
            // only when no trace gives a result.
            if (TryGetConnectionPointForTraces(readAccess, productInstance, targetPosition, out result))
            {
                return true;
            }

            // The fallback looks the instance up again by id inside TryGetConnectionPoint.
            if (!TryGetConnectionPoint(readAccess, productInstanceId, targetPosition, out var connectionPointParameters))
            {
                return false;
            }

            var connectionOfJoint = new ConnectionForJointElement(productInstanceId, connectionPointParameters);
            result = new TraceConnectionPointParameters(connectionOfJoint);
            return true;
        }


        /// <summary>
        /// Stops at the first trace that yields a result, so later traces are not inspected even if
        /// they would also match.
        /// </summary>
        private bool TryGetConnectionPointForTraces(IRepositoryReadAccess readAccess, IReadOnlyProductInstance productInstance,
            Position3D targetPosition, [MaybeNullWhen(false)] out TraceConnectionPointParameters result)
        {
            result = null;
            foreach (var traceInstanceDescription in _traceDescriptionProvider.GetTraceInstanceDescriptions(productInstance, readAccess))
            {
                if (!TryGetConnectionPointForTrace(readAccess, traceInstanceDescription, targetPosition,
                        out var connectionPoint, out var movableConnection))
                {
                    // A trace with no matching connection point still accepts the target if the
                    // point lies on its surface; the result then carries only the position, with
                    // no joint connection.
                    if (!traceInstanceDescription.ContainsPointOnSurface(targetPosition))
                    {
                        continue;
                    }

                    result = new TraceConnectionPointParameters(targetPosition);
                    return true;
                }

                var connectionPointToFindTraceAxisPosition =
                    traceInstanceDescription.GetConnectionPointToFindTraceAxisPosition(connectionPoint);
                // The distances stay zero for fixed connections and are measured only for movable
                // ones. For example, begin at (0,0,0), end at (10,0,0) and target at (3,0,0) give
                // 3 and 7.
                var distanceToBeginConnectionPoint = Distance.Zero;
                var distanceToEndConnectionPoint = Distance.Zero;
                if (movableConnection)
                {
                    var traceGeometry = traceInstanceDescription.Geometry;
                    distanceToBeginConnectionPoint = targetPosition.DistanceTo(traceGeometry.BeginConnectionPoint.Position);
                    distanceToEndConnectionPoint = targetPosition.DistanceTo(traceGeometry.EndConnectionPoint.Position);
                }

                var connectionOfJoint = new ConnectionForJointElement(traceInstanceDescription.Id, connectionPoint,
                    connectionPointToFindTraceAxisPosition, distanceToBeginConnectionPoint, distanceToEndConnectionPoint,
                    traceInstanceDescription.GetStructureAxisPosition(connectionPoint), movableConnection);
                result = new TraceConnectionPointParameters(connectionOfJoint);
                return true;
            }

            return false;
        }

        /// <summary>
        /// The connection is movable only when the trace is not nested and the target lies on the
        /// segment between its begin and end points. Otherwise the method defers to an exact
        /// connection-point lookup on the trace instance itself.
        /// </summary>
        private bool TryGetConnectionPointForTrace(IRepositoryReadAccess readAccess, TraceInstanceDescription traceInstance,
            Position3D targetPosition, out ConnectionPointParameters connectionPoint, out bool movableConnection)
        {
            var traceGeometry = traceInstance.Geometry;
            Position3D beginLocation = traceGeometry.BeginConnectionPoint.Position;
            Position3D endLocation = traceGeometry.EndConnectionPoint.Position;
            movableConnection = !traceInstance.NestedTrace && targetPosition.IsOnSegmentLine(beginLocation, endLocation);
            if (!movableConnection)
            {
                return TryGetConnectionPoint(readAccess, traceInstance.Id, targetPosition, out connectionPoint);
            }

            // A target that coincides with an end within Meter.Epsilon reuses that end's
            // parameters unchanged rather than deriving a new point.
            if (beginLocation.Equals(targetPosition, Meter.Epsilon))
            {
                connectionPoint = traceGeometry.BeginConnectionPoint;
                return true;
            }

            if (endLocation.Equals(targetPosition, Meter.Epsilon))
            {
                connectionPoint = traceGeometry.EndConnectionPoint;
                return true;
            }

            // For an interior point, the begin point is passed through RevertZDirectionAroundY and
            // then translated to the target position.
            connectionPoint = traceGeometry.BeginConnectionPoint.RevertZDirectionAroundY().ChangeTranslation(targetPosition);
            return true;
        }

        /// <summary>
        /// Uses the instance's connection point whose position equals the target within
        /// Meter.Epsilon. The provider decides which one is taken when several match, and the
        /// family id is ignored.
        /// </summary>
        private bool TryGetConnectionPoint(IRepositoryReadAccess readAccess, ProductInstanceId productInstanceId, Position3D targetPosition,
            out ConnectionPointParameters result)
        {
            result = default;
            if (!readAccess.TryGetProductInstance(productInstanceId, out var productInstance))
            {
                return false;
            }

            bool Predicate(ConnectionPointParameters connectionPointParameters, FamilyId _) =>
                connectionPointParameters.Position.Equals(targetPosition, Meter.Epsilon);
            if (!_connectionPointInstanceProvider.TryGetConnectionPointOfProductInstanceByPredicate(readAccess, productInstance, Predicate,
                    out var connectionPointInstance))
            {
                return false;
            }

            result = connectionPointInstance.Parameters;
            return true;
        }
    }
}
