/*
 * Formula templates for a repeater: each method returns an expression tree whose body interpolates
 * axis, repeat-parameter, prototype or linear-volume properties into a formula string. Because
 * these are Expression objects rather than compiled delegates, the property accesses stay
 * inspectable as tree nodes and nothing is evaluated here.
 */
using System;
using System.Linq.Expressions;
using Galmeria.ModelsRepository.BasicData;

namespace Galmeria.Repeater;

internal static class RepeaterPropertySetter
{
    public static Expression<Func<IAxis, IRepeatAlongAxisParameters, string>> PointInstancesCountExpression()
    {
        return (axis, repeatParams) =>
                $@"Round((AxisLength({axis.TraceSegmentInterpolation}, {axis.InterpolationPoints})), {repeatParams.DistanceBetweenElements}, {axis.BeginOffset}, {axis.EndOffset}, {repeatParams.MinimumLastSegmentLengthBetweenElements})";
    }

    public static Expression<Func<IAxis, IRepeatAlongAxisParameters, string>> SegmentsCountExpression()
    {
        // Counts intervals over the usable axis length, which is the full length minus both
        // offsets.
        return (axis, repeatParams) => $@"IntervalsCount(AxisLength({axis.TraceSegmentInterpolation}, {axis.InterpolationPoints})-{axis.BeginOffset}-{axis.EndOffset}, {repeatParams.DistanceBetweenElements})";
    }

    public static Expression<Func<IPrototype, string>> IsLastSegmentExpression()
    {
        // Example: with InstancesCount 4, this holds only when SequenceNumber() returns 3.
        return prototype => $@"SequenceNumber() + 1 == {prototype.InstancesCount}";
    }

    public static Expression<Func<IAxis, IRepeatAlongAxisParameters, string>> SegmentLengthExpression()
    {
        // Example: axis length 10, offsets 1 and 1, spacing 3 and sequence number 2 give a first
        // argument of 10 - 1 - 1 - 3 * 2 = 2, set against the spacing 3.
        return (axis, repeatParams) => $@"Minimum(AxisLength({axis.TraceSegmentInterpolation}, {axis.InterpolationPoints}) - {axis.BeginOffset} - {axis.EndOffset} - {repeatParams.DistanceBetweenElements} * (SequenceNumber() * 1.0), {repeatParams.DistanceBetweenElements})";
    }

    public static Expression<Func<IAxis, IRepeatAlongAxisParameters, string>> TransformationOfPointInstanceExpression()
    {
        // The distance is spacing times sequence number plus BeginOffset, passed to Minimum
        // together with axis length minus EndOffset, then multiplied by the repeat Transformation
        // that ConcurrentRepeaterConfigurator stores.
        return (axis, repeatParams) => $@"PositionOnAxis({axis.TraceSegmentInterpolation}, {axis.InterpolationPoints}, Minimum({repeatParams.DistanceBetweenElements} * (SequenceNumber() * 1.0) + {axis.BeginOffset}, AxisLength({axis.TraceSegmentInterpolation}, {axis.InterpolationPoints})-{axis.EndOffset})) * {repeatParams.Transformation}";
    }

    public static Expression<Func<IAxis, IRepeatAlongAxisParameters, ILinearVolume, string>> TransformationOfSegmentWithLinearVolumeExpression()
    {
        // Same position as the segment without linear volume, additionally multiplied by the
        // inverse of the volume's own transformation.
        return (axis, repeatParams, volume) => $@"PositionOnAxis({axis.TraceSegmentInterpolation}, {axis.InterpolationPoints}, {repeatParams.DistanceBetweenElements} * (SequenceNumber() * 1.0) + {axis.BeginOffset}) * {repeatParams.Transformation} * InverseTransformation({volume.Transformation})";
    }

    public static Expression<Func<ILinearVolume, string>> CutOfSegmentWithLinearVolumeExpression()
    {
        // Example: Length 5 and TargetLength 3 give Maximum(Meter(0), 2).
        return volume => $@"Maximum(Meter(0), {volume.Length} - {volume.TargetLength})";
    }

    public static Expression<Func<IAxis, IRepeatAlongAxisParameters, string>> TransformationOfSegmentWithoutLinearVolumeExpression()
    {
        return (axis, repeatParams) => $@"PositionOnAxis({axis.TraceSegmentInterpolation}, {axis.InterpolationPoints}, {repeatParams.DistanceBetweenElements} * (SequenceNumber() * 1.0) + {axis.BeginOffset}) * {repeatParams.Transformation}";
    }

    public static Expression<Func<IAxis, IRepeatAlongAxisParameters, string>> CutOfSegmentWithoutLinearVolumeExpression()
    {
        // Spacing minus the same Minimum term as SegmentLengthExpression; with that method's
        // example numbers, this is 3 - Minimum(2, 3).
        return (axis, repeatParams) => $@"Maximum(Meter(0), {repeatParams.DistanceBetweenElements} - Minimum(AxisLength({axis.TraceSegmentInterpolation}, {axis.InterpolationPoints}) - {axis.BeginOffset} - {axis.EndOffset} - {repeatParams.DistanceBetweenElements} * (SequenceNumber() * 1.0), {repeatParams.DistanceBetweenElements}))";
    }
}
