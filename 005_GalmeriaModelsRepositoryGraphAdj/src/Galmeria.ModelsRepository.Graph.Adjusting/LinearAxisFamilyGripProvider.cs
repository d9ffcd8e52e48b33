/*
 * Grip handling for axes with linear interpolation: only the first and last interpolation points
 * are offered as grips. A grip index from the user is mapped back to the index of the matching
 * interpolation point before the axis family moves it, in global space when a graphic model is
 * given and in local space otherwise.
 */
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.BasicData.Grips;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Prisarix.Common.ValueObjects.Common;
using System.Linq;

namespace Galmeria.ModelsRepository.Graph.Adjusting
{
    [AxisFamilyGripProvider]
    internal sealed class LinearAxisFamilyGripProvider : IAxisFamilyGripProvider
    {
        public TraceSegmentInterpolation TraceSegmentInterpolation => TraceSegmentInterpolation.Linear;

        public GripGroup GetGripGroup(IAxis axis)
        {
            Guard.ThrowIf.Argument.IsNull(axis, nameof(axis));
            var interpolationPoints = axis.InterpolationPoints;
            // With two or more points only the ends become grips, so five points give two grips;
            // with fewer points they are passed through unchanged.
            if (interpolationPoints.Count >= 2)
            {
                return new GripGroup(new[]
                {
                    interpolationPoints.First(), interpolationPoints.Last()
                });
            }
            return new GripGroup(interpolationPoints);
        }

        public void MoveGripAtIndexInFamilyComposition(PredefinedFamily<IAxis> axisFamily, ProductInstancePredefinedFamily<ISpaceGraphicModel> graphicModelFamily, int gripNumber, SpaceVector shift)
        {            
            var actualGripNumber = GetActualGripNumber(axisFamily, gripNumber);
            axisFamily.MoveGripPointInGlobalSpace(actualGripNumber, shift, graphicModelFamily);
        }

        public void MoveGripAtIndexInFamily(PredefinedFamily<IAxis> axisFamily, int gripNumber, SpaceVector shift)
        {                      
            var actualGripNumber = GetActualGripNumber(axisFamily, gripNumber);
            axisFamily.MoveGripPointInLocalSpace(actualGripNumber, shift);
        }
        private static int GetActualGripNumber(PredefinedFamily<IAxis> axisFamily, int gripNumber)
        {
            var interpolationPoints = axisFamily.Facade().InterpolationPoints;
            Guard.ThrowIf.Precondition.Failed(interpolationPoints.Any(), "interpolationPoints is empty");
            var firstNumber = 0;
            // Grip 0 maps to point 0 and any other number to the last point, so grip 1 on a
            // five-point axis moves point 4.
            return gripNumber == firstNumber ? gripNumber : interpolationPoints.Count - 1;
        }
    }
}
