/*
 * Positions a repeating product relative to a repeater's axis and stores the result on the
 * repeater instance. SetupRepeaterTransformation first requires the repeater instance to carry
 * both the axis family and the repeat-along-axis parameters family. It then picks one of two
 * private helpers, depending on whether the repeating product exposes a linear volume facade. Both
 * helpers locate the nearest axis point through TransitionMatrixFinder, and the resulting
 * transformation and begin offset are written into the two families.
 */
using System;
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.Geometry.Axes;
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.Products;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Prisarix.Common.Guard;
using Prisarix.Common.InternationalSystemOfUnits;
using Prisarix.Common.ValueObjects.Common;
using Vector3 = Prisarix.Common.ValueObjects.Common.Vector3;

namespace Galmeria.Repeater;

[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
internal sealed class ConcurrentRepeaterConfigurator : IConcurrentRepeaterConfigurator
{
    public void SetupRepeaterTransformation(
        IFamilyComposition repeatingProduct,
        TransformationMatrix productTransformation,
        IAxis productAxis,
        IProductInstance repeaterInstance)
    {
        Guard.ThrowIf.Argument.IsNull(repeatingProduct, nameof(repeatingProduct));
        Guard.ThrowIf.Argument.IsNull(productTransformation, nameof(productTransformation));
        Guard.ThrowIf.Argument.IsNull(productAxis, nameof(productAxis));
        Guard.ThrowIf.Argument.IsNull(repeaterInstance, nameof(repeaterInstance));

        // Both families are needed because their facades receive the computed values below; if
        // either is missing, the method throws before anything is written.
        if (!repeaterInstance.TryGetPredefinedFamily<IAxis>(out var axisPredefinedFamily)
            || !repeaterInstance.TryGetPredefinedFamily<IRepeatAlongAxisParameters>(out var repeatParametersPredefinedFamily))
        {
            throw new InvalidOperationException("Invalid repeater product");
        }

        // Stays zero on the linear path; only the non-linear helper overwrites it through its out
        // parameter.
        var beginOffset = Distance.Zero;
        var repeatingObjectTransformation = repeatingProduct.TryGetPredefinedFacade<ILinearVolume>(out var linearVolume)
            ? GetLinearObjectTransformation(productTransformation, linearVolume, productAxis)
            : GetNonLinearObjectTransformation(productTransformation, productAxis, out beginOffset);

        axisPredefinedFamily.EditableFacade().SetProperty(a => a.BeginOffset, beginOffset);
        repeatParametersPredefinedFamily.EditableFacade().SetProperty(r => r.Transformation, repeatingObjectTransformation);
    }

    private static TransformationMatrix GetLinearObjectTransformation(
        TransformationMatrix modelTransformation,
        ILinearVolume linearVolume,
        IAxis axis)
    {
        var globalLinearVolumeTransformation = modelTransformation * linearVolume.Transformation;
        // Only the translation of this matrix is used below; its offset along the axis is
        // discarded.
        var transitionMatrix = TransitionMatrixFinder.GetTransitionMatrixFromAxisNearestPoint(
            globalLinearVolumeTransformation,
            axis.TraceSegmentInterpolation,
            axis.InterpolationPoints,
            out _);
        // Axis frame at distance zero, which is the axis start; the angle below is measured
        // against this direction, not at the nearest point.
        var axisTransformation = PositionOnAxisHelper.CalculateTransformation(
            axis.TraceSegmentInterpolation,
            axis.InterpolationPoints,
            Meter.Zero);
        var volumeAxis = globalLinearVolumeTransformation.XAxis();
        var axisAxis = axisTransformation.XAxis();
        var zAxis = axisTransformation.ZAxis();
        // Angle from the volume's X axis to the axis X axis, measured about the axis Z axis.
        var angle = volumeAxis.AngleTo(axisAxis, zAxis);

        var rotationInPlaneParallelXY = TransformationMatrix.Identity.RotateCoordinateSystem(Vector3.ZAxis, angle);
        // Keeps the nearest-point translation but replaces its orientation with the world basis
        // rotated about Z by that angle, so the result turns only in a plane parallel to XY.
        return new TransformationMatrix(transitionMatrix.Translation, Vector3.XAxis, Vector3.YAxis, Vector3.ZAxis) * rotationInPlaneParallelXY;
    }

    private static TransformationMatrix GetNonLinearObjectTransformation(
        TransformationMatrix productTransformation,
        IAxis axis,
        out Distance beginOffset)
    {
        // Unlike the linear path, the whole transition matrix is returned, and its offset along
        // the axis becomes the begin offset.
        return TransitionMatrixFinder.GetTransitionMatrixFromAxisNearestPoint(
            productTransformation,
            axis.TraceSegmentInterpolation,
            axis.InterpolationPoints,
            out beginOffset);
    }
}
