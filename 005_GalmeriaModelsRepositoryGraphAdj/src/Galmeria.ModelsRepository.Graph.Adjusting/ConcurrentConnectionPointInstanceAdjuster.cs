/*
 * Snaps a product instance onto a connection during a repository write session.
 * TryAdjustConnection takes the first grip whose family is a space connection point and finds that
 * connection point on the product. It then searches the same product for a different connection
 * point at the same position. If such a point exists and does not share a top context, the
 * instance may be moved so its connection faces the other one, optionally turned to an allowed
 * angle. If no such point exists, the instance is instead rotated to face the surface of a nested
 * trace found at the connection position, and the out id reports the partner connection or the
 * trace found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.Products;
using Galmeria.ModelsRepository.SpaceModel;
using Galmeria.RouteTrace;
using Galmeria.Geometry.Axes;
using Prisarix.Common.InternationalSystemOfUnits;
using Prisarix.Common.ValueObjects.Common;
using Prisarix.Collections.Enumerators;
using Prisarix.Collections.WriteProtected.ReadOnly.List;

namespace Galmeria.ModelsRepository.Graph.Adjusting
{
    [InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
    internal sealed partial class ConcurrentConnectionPointInstanceAdjuster : IConcurrentConnectionPointInstanceAdjuster
    {
        private readonly IConcurrentProductInstanceTransformer _productInstanceTransformer;
        private readonly IConcurrentConnectionPointInstanceFromRepositoryProvider _connectionPointInstanceProvider;
        private readonly IConcurrentTraceDescriptionProvider _traceDescriptionProvider;

        public ConcurrentConnectionPointInstanceAdjuster(
            IConcurrentProductInstanceTransformer productInstanceTransformer,
            IConcurrentConnectionPointInstanceFromRepositoryProvider connectionPointInstanceProvider,
            IConcurrentTraceDescriptionProvider traceDescriptionProvider)
        {
            Guard.ThrowIf.Argument.IsNull(traceDescriptionProvider, nameof(traceDescriptionProvider));
            Guard.ThrowIf.Argument.IsNull(productInstanceTransformer, nameof(productInstanceTransformer));
            Guard.ThrowIf.Argument.IsNull(connectionPointInstanceProvider, nameof(connectionPointInstanceProvider));

            _productInstanceTransformer = productInstanceTransformer;
            _connectionPointInstanceProvider = connectionPointInstanceProvider;
            _traceDescriptionProvider = traceDescriptionProvider;
        }

        /// <summary>
        /// On the early failure paths, victimInstanceId stays InstanceId.Empty and nothing is
        /// transformed. These paths are a missing product, instance, connection-point grip or
        /// connection point, or two connections under one top context.
        /// </summary>
        public bool TryAdjustConnection(RepositoryWriteAccess writeAccess, ProductInstanceId productInstanceId,
                                        ReadOnlyList<InstanceGrip> grips, out InstanceId victimInstanceId)
        {
            Guard.ThrowIf.Argument.IsStructNotInitialized(grips.IsValid, nameof(grips));

            victimInstanceId = InstanceId.Empty;
            // The product definition is looked up by the model id carried in the instance id,
            // while the instance being moved comes from the write access.
            var modelId = productInstanceId.DataObjectId.ModelId;
            
            var readAccess = writeAccess.ReadAccess;
            
            if (!readAccess.TryGetProduct(modelId, out var product))
                return false;
            
            if (!writeAccess.TryGetProductInstance(productInstanceId, out var targetProductInstance))
                return false;

            // Only the first grip whose family is a space connection point is used; any later
            // grips are ignored.
            var connectionPointId = GetConnectionPointByGripIndex(grips, readAccess);
            if (connectionPointId is null)
                return false;
            
            // Resolves the connection point instance whose family id equals the grip's family.
            if (!_connectionPointInstanceProvider.TryGetConnectionPointOfProductByPredicate(
                    readAccess, product, (_, familyId) => familyId.Equals(connectionPointId.Value),
                    out var thisConnection))
                return false;
            
            // A partner is any connection point with a different family id lying within
            // Meter.Epsilon of this connection's position. When no partner exists, the result of
            // the trace-surface alignment is returned instead.
            if (!_connectionPointInstanceProvider.TryGetConnectionPointOfProductByPredicate(
                    readAccess, product,
                    (connectionPointParameter, familyId) =>
                        AreConnectionPointsSame(in connectionPointParameter, familyId, thisConnection),
                    out var otherConnection))
                return TryAdjustConnectionAtTraceSurface(readAccess, thisConnection, product, targetProductInstance, out victimInstanceId);
            
            // Two connection points under the same top context belong to one placed instance, so
            // they are not treated as a join.
            if (IsConnectionsOfTheSameProductInstance(thisConnection, otherConnection))
                return false;

            // availableAngles comes from IsNeedTransform. TransformProductInstance skips the extra
            // rotation when it is null.
            if (IsNeedTransform(thisConnection.Parameters, otherConnection.Parameters,
                                out var availableAngles))
                TransformProductInstance(thisConnection.Parameters, otherConnection.Parameters,
                                         targetProductInstance, availableAngles);

            // The partner connection's family is reported whether or not a transform was applied.
            victimInstanceId = otherConnection.FamilyId.AsUntyped();
            return true;
        }

        /// <summary>
        /// Rotates the instance so its connection direction is opposite to the surface normal at
        /// the connection's position. traceId is the trace whose surface produced that normal.
        /// </summary>
        private bool TryAdjustConnectionAtTraceSurface(IRepositoryReadAccess readAccess,
                                                       ConnectionPointInstance targetConnection,
                                                       IReadOnlyProduct product,
                                                       IProductInstance targetProductInstance,
                                                       out InstanceId traceId)
        {
            var surfacePoint = targetConnection.Position;
            if (!TryFindNormalAtTraceSurface(readAccess, product, surfacePoint, out var traceNormal,
                                             out traceId))
                return false;

            // After negation, the aim is for the connection direction to equal traceNormal.
            traceNormal = -traceNormal;

            var connectionDirection = targetConnection.Direction;
            var crossProduct = connectionDirection.CrossProduct(traceNormal);

            TransformationMatrix matrix;
            // Parallel vectors give a zero cross product, so there is no rotation axis. If the
            // direction already matches, the method returns true untouched; if it is opposite, the
            // Z direction is flipped around X instead.
            if (crossProduct.IsZero())
            {
                if (connectionDirection.DotProduct(traceNormal) > 0)
                    return true;

                matrix = targetConnection.Matrix.RevertZDirectionAroundX();
            }

            else
            {
                // Otherwise the cross product serves as the rotation axis, and the angle between
                // the two directions, measured about that axis, is applied to the connection's
                // coordinate system.
                var angle = traceNormal.AngleTo(connectionDirection, crossProduct);
                matrix = targetConnection.Matrix.RotateCoordinateSystem(crossProduct, angle);
            }

            // Multiplying by the inverse of the current connection matrix turns the new absolute
            // connection frame into a relative transform. TransformBy then applies that transform
            // to the whole instance.
            matrix *= targetConnection.Matrix.Inverse();
            _productInstanceTransformer.TransformBy(targetProductInstance, matrix);
            return true;
        }

        /// <summary>
        /// Walks every nested instance of the product and each of its trace descriptions, and
        /// returns the normal and id of the first trace whose surface test succeeds for the point.
        /// normal and traceId stay default when none does.
        /// </summary>
        private bool TryFindNormalAtTraceSurface(IRepositoryReadAccess readAccess, IReadOnlyProduct product,
                                                 Position3D traceSurfacePoint,
                                                 out Vector3 normal,
                                                 out InstanceId traceId)
        {
            normal = default;
            traceId = default;

            foreach (var nestedInstance in product.NestedInstances)
            foreach (var traceInstanceDescription in _traceDescriptionProvider.GetTraceInstanceDescriptions(
                         nestedInstance,
                         readAccess))
                if (traceInstanceDescription.TryGetNormalAtSurfacePoint(ref traceSurfacePoint, ref normal))
                {
                    traceId = traceInstanceDescription.Id.AsUntyped();
                    return true;
                }

            return false;
        }

        /// <summary>
        /// A connection point with an empty context id is never considered part of the same
        /// instance as another. Otherwise the two are the same when their top context ids match.
        /// </summary>
        private static bool IsConnectionsOfTheSameProductInstance(ConnectionPointInstance thisConnection,
                                                                  ConnectionPointInstance otherConnection)
        {
            var thisConnectionContextId = thisConnection.FamilyId.ContextId;
            var otherConnectionContextId = otherConnection.FamilyId.ContextId;
            if (thisConnectionContextId.IsEmpty() || otherConnectionContextId.IsEmpty())
                return false;

            return thisConnectionContextId.GetTopContextId()
                                          .Equals(otherConnectionContextId.GetTopContextId());
        }

        /// <summary>
        /// Moves the instance so its connection frame lands on the other connection's reverted
        /// frame. When allowed angles are given, it then rotates the instance about that frame's Z
        /// axis at its origin.
        /// </summary>
        private void TransformProductInstance(in ConnectionPointParameters thisConnection,
                                              in ConnectionPointParameters otherConnection,
                                              IProductInstance targetProductInstance,
                                              IReadOnlyList<Angle> availableAngles)
        {
            // The other connection's frame is reverted so that the two connection points face each
            // other after the move.
            var otherConnectionMatrix = RevertDirection(otherConnection.Matrix);
            var inverseThisConnectionMatrix = thisConnection.Matrix.Inverse();
            // This relative matrix maps the current connection frame onto the reverted partner
            // frame.
            var matrix = otherConnectionMatrix * inverseThisConnectionMatrix;

            Angle? rotationAngle = null;
            if (availableAngles is not null)
            {
                var thisDirection = thisConnection.Direction;
                // When this connection's direction already runs along the reverted partner Z axis,
                // the allowed angle nearest the absolute Y-axis angle is picked. In any other case
                // the first allowed angle is used.
                if (thisDirection.IsCodirectional(otherConnectionMatrix.ZAxis()))
                {
                    // Starting at Radian.MaxValue lets the first allowed angle become the initial
                    // best match.
                    var smallestDeviationAngle = Radian.MaxValue;

                    var referenceAxis = otherConnectionMatrix.YAxis();
                    var currentAxis = inverseThisConnectionMatrix.YAxis();
                    var angle = referenceAxis.SignedAngleTo(currentAxis);

                    foreach (var availableAngle in availableAngles)
                    {
                        // Deviation is the difference between an allowed angle and the absolute
                        // measured angle. With allowed angles 0 and π and a measured angle of −2.9
                        // rad, for example, the deviations are 2.9 and about 0.24, so π is chosen.
                        var deviationAngle = Radian.Abs(availableAngle.Radian - Radian.Abs(angle.Radian));
                        if (deviationAngle.LessThan(smallestDeviationAngle, Radian.Zero))
                        {
                            rotationAngle = availableAngle;
                            smallestDeviationAngle = deviationAngle;
                        }
                    }
                }
                else
                    rotationAngle = availableAngles.FirstOrDefault();
            }

            // The move is applied first, and the optional rotation is then built from the
            // instance's matrix after that move.
            _productInstanceTransformer.TransformBy(targetProductInstance, matrix);

            if (rotationAngle is not null)
            {
                var transformationMatrix =
                    _productInstanceTransformer.GetTransformationMatrix(targetProductInstance.AsReadOnly());
                // The rotation is about the line through the partner connection's position along
                // the reverted Z axis, so the joined point stays in place while the instance
                // turns.
                var newMatrix = transformationMatrix.RotateCoordinateSystem(
                    rotationOrigin: otherConnectionMatrix.Translation,
                    rotationDirection: otherConnectionMatrix.ZAxis(),
                    angle: rotationAngle.Value);
                _productInstanceTransformer.SetTransformationMatrix(targetProductInstance, newMatrix);
            }
        }

        /// <summary>
        /// Predicate for the partner search: a different family whose position equals the target's
        /// within Meter.Epsilon.
        /// </summary>
        private static bool AreConnectionPointsSame(in ConnectionPointParameters connectionPointParameters,
                                                    FamilyId familyId,
                                                    ConnectionPointInstance target)
        {
            return !familyId.Equals(target.FamilyId) &&
                   connectionPointParameters.Position.Equals(target.Position, Meter.Epsilon);
        }

        /// <summary>
        /// Negating X and Z while keeping Y is a half turn about Y. This points Z back along the
        /// opposite direction and keeps the frame right-handed.
        /// </summary>
        private static TransformationMatrix RevertDirection(TransformationMatrix matrix)
        {
            var origin = matrix.Translation;
            var xAxis = matrix.XAxis();
            var yAxis = matrix.YAxis();
            var zAxis = matrix.ZAxis();

            var revertedXAxis = -xAxis;
            var revertedZAxis = -zAxis;

            return new TransformationMatrix(ref origin, ref revertedXAxis, ref yAxis, ref revertedZAxis);
        }

        /// <summary>
        /// Builds a FamilyId from each grip id in order and returns the first one whose predefined
        /// family type is assignable to ISpaceConnectionPoint. It returns null when no grip
        /// qualifies, including when the list is empty.
        /// </summary>
        private static FamilyId? GetConnectionPointByGripIndex(ReadOnlyList<InstanceGrip> grips, IRepositoryReadAccess readAccess)
        {
            foreach (var grip in grips)
            {
                var familyId = new FamilyId(grip.Id);

                if (readAccess.TryGetPredefinedFamily(familyId, out var predefinedFamily) &&
                    typeof(ISpaceConnectionPoint).IsAssignableFrom(predefinedFamily.FamilyDescription.FamilyType))
                    return familyId;
            }
            
            return null;
        }

        private static readonly Prisarix.Collections.WriteProtected.Constant.List.ConstantList<Angle>
            ZeroAndPiAngles = Prisarix.Collections.WriteProtected.Constant.List.ConstantList.Create(
                Angle.Zero, Angle.Pi);

        private static readonly Prisarix.Collections.WriteProtected.Constant.List.ConstantList<Angle>
            HalfPiAngles = Prisarix.Collections.WriteProtected.Constant.List.ConstantList.Create(
                Angle.HalfPi, Angle.PiAndHalf);
    }
}
