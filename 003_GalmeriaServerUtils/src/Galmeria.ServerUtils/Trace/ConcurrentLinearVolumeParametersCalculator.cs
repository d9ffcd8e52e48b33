/*
 * Computes geometric parameters of a straight volume between two connection transformations,
 * without keeping any state. Length is the distance from the end translation to the plane through
 * the begin point, with the begin Z axis reversed as its normal. End dimensions are reported
 * swapped when the two connection points share a profile and differ only by exchanged sides. The
 * volume transformation is the point transformation composed with a half turn about Y.
 */
#nullable enable

using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;

using Prisarix.Common.Extensions;
using Prisarix.Common.StructLinq;
using Prisarix.Common.ValueObjects.Common;

using Galmeria.Geometry;
using Galmeria.ModelsRepository;
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.Families;
using Galmeria.ModelsRepository.Models;
using Galmeria.ModelsRepository.Predefined;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Prisarix.Common.Extensions.ValueTypes;

namespace Galmeria.ServerUtils.Trace;

/// <summary>
/// The calculator to calculate linear volume properties
/// </summary>
[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
internal sealed class ConcurrentLinearVolumeParametersCalculator
    : IConcurrentLinearVolumeParametersCalculator
{
    /// <summary>
    /// Trying to calculate length
    /// </summary>
    public bool TryCalculateLength(TransformationMatrix beginTransformationMatrix,
        TransformationMatrix endTransformationMatrix, [MaybeNullWhen(false)] out Length length)
    {
        Guard.ThrowIf.Argument.IsNull(endTransformationMatrix);
        Guard.ThrowIf.Argument.IsNull(beginTransformationMatrix);
        // Example: begin at the origin with Z axis (0,0,-1) gives normal (0,0,1); an end
        // translated to (0,0,2.5) lies 2.5 from that plane. Length.TryCreate decides whether the
        // distance is accepted, and its failure makes this method return false.
        var reverseBeginZAxis = -beginTransformationMatrix.ZAxis();
        var beginPoint = beginTransformationMatrix.Translation;

        return Length.TryCreate(
            PlaneGeometryHelper.GetDistanceFromPointToPlane(
                beginPoint: beginPoint,
                normal: reverseBeginZAxis,
                position: endTransformationMatrix.Translation),
            out length);
    }

    /// <summary>
    /// Gets end connection height and width depending on linear volume orientation
    /// </summary>
    public ConnectionPointDimensions GetEndPointParameters(
        ISpaceConnectionPoint beginConnectionFacade,
        ISpaceConnectionPoint endConnectionFacade)
    {
        Guard.ThrowIf.Argument.IsNull(endConnectionFacade);
        Guard.ThrowIf.Argument.IsNull(beginConnectionFacade);
        // Example: begin 200 wide by 100 high and end 100 wide by 200 high, with the same profile,
        // give dimensions (200, 100), which are the end's height then width.
        if (EndConnectionSidesCanBeExchanged(beginConnectionFacade, endConnectionFacade))
        {
            return new ConnectionPointDimensions(
                endConnectionFacade.Height,
                endConnectionFacade.Width);
        }
        return new ConnectionPointDimensions(
            endConnectionFacade.Width,
            endConnectionFacade.Height);
    }

    /// <summary>
    /// Gets true if end connection may be swap width and height without changing the orientation
    /// </summary>
    public bool EndConnectionSidesCanBeExchanged(
        ISpaceConnectionPoint beginConnectionFacade, ISpaceConnectionPoint endConnectionFacade)
    {
        Guard.ThrowIf.Argument.IsNull(endConnectionFacade);
        Guard.ThrowIf.Argument.IsNull(beginConnectionFacade);
        // All three conditions must hold, so a square section, where equal sides also match when
        // swapped, never counts as exchangeable.
        return
            beginConnectionFacade.Profile == endConnectionFacade.Profile &&
            !beginConnectionFacade.SideEquals(endConnectionFacade) &&
            beginConnectionFacade.SwappedSideEquals(endConnectionFacade);
    }

    /// <summary>
    /// Gets joint element volume transformation by trace connection point transformation
    /// </summary>
    public TransformationMatrix GetVolumeTransformation(TransformationMatrix pointTransformationMatrix)
    {
        Guard.ThrowIf.Argument.IsNull(pointTransformationMatrix);
        // Composing with a half turn about Y reverses the X and Z axes and keeps Y.
        return pointTransformationMatrix * TransformationMatrix.Identity.RotateCoordinateSystem(Vector3.YAxis, Angle.Pi);
    }
}
