/*
 * Handles grips of axes with circular interpolation, where each interpolation point of the axis is
 * one grip. A move ignores a grip number outside the point list. Otherwise it shifts that point in
 * global space when the owning graphic model family is given, and in local space when it is not.
 */
using Prisarix.Common.ValueObjects.Common;
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.BasicData.Grips;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Galmeria.ModelsRepository.SpaceModel.Axes;

namespace Galmeria.ModelsRepository.Graph.Adjusting
{
    [AxisFamilyGripProvider]
    internal sealed class CircularArcAxisFamilyGripProvider : IAxisFamilyGripProvider
    {
        public TraceSegmentInterpolation TraceSegmentInterpolation => TraceSegmentInterpolation.Circular;

        public GripGroup GetGripGroup(IAxis axis)
        {
            Guard.ThrowIf.Argument.IsNull(axis, nameof(axis));
            
            // The grip group is built straight from the interpolation points, so grip index i is
            // interpolation point i.
            return new GripGroup(axis.InterpolationPoints);
        }

        public void MoveGripAtIndexInFamilyComposition(PredefinedFamily<IAxis> axisFamily,
                                                       ProductInstancePredefinedFamily<ISpaceGraphicModel> graphicModelFamily,
                                                       int gripNumber,
                                                       SpaceVector shift)
        {
            var axis = axisFamily.Facade();
            
            // Valid grip numbers run from 0 to Count−1. With three interpolation points, for
            // example, 3 or −1 return silently without moving anything.
            if (gripNumber < 0 || axis.InterpolationPoints.Count <= gripNumber)
                return;
            
            axisFamily.MoveGripPointInGlobalSpace(gripNumber, shift, graphicModelFamily);
        }

        public void MoveGripAtIndexInFamily(PredefinedFamily<IAxis> axisFamily, int gripNumber, SpaceVector shift)
        {
            var axis = axisFamily.Facade();
            
            if (gripNumber < 0 || axis.InterpolationPoints.Count <= gripNumber)
                return;
            
            // With no owning graphic model, the shift is applied in the family's local
            // coordinates.
            axisFamily.MoveGripPointInLocalSpace(gripNumber, shift);
        }
    }
}
