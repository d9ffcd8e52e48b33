/*
 * Grip provider for trace graphic symbols with circular interpolation. It holds a concurrent
 * product instance transformation provider and has a helper that fits a list of offset points to
 * the number of interpolation points.
 */
using System.Collections.Generic;
using Prisarix.Common.ValueObjects.Common;
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.BasicData.Grips;
using Galmeria.ModelsRepository.SpaceModel;

namespace Galmeria.ModelsRepository.Graph.Adjusting
{
    [TraceGraphicSymbolFamilyGripProvider]
    internal sealed class CircularArcTraceGraphicSymbolFamilyGripProvider : ITraceGraphicSymbolFamilyGripProvider
    {
        private readonly IConcurrentProductInstanceTransformationProvider _instanceTransformationProvider;

        public CircularArcTraceGraphicSymbolFamilyGripProvider(IConcurrentProductInstanceTransformationProvider instanceTransformationProvider)
        {
            Guard.ThrowIf.Argument.IsNull(instanceTransformationProvider, nameof(instanceTransformationProvider));

            _instanceTransformationProvider = instanceTransformationProvider;
        }

        public TraceSegmentInterpolation TraceSegmentInterpolation => TraceSegmentInterpolation.Circular;

        /// <summary>
        /// Returns a new list with exactly as many items as interpolationPoints. Missing offsets
        /// are padded with Position3D.Zero and surplus offsets are dropped. For example, 4
        /// interpolation points and 2 offsets give the 2 offsets followed by two zeros, while 2
        /// interpolation points and 3 offsets keep only the first two offsets.
        /// </summary>
        private static List<Position3D> AdjustOffsetPoints(IReadOnlyList<Position3D> interpolationPoints,
                                                           IReadOnlyList<Position3D> offsetPoints)
        {
            var points = new List<Position3D>();
            
            if (interpolationPoints.Count > offsetPoints.Count)
            {
                points.AddRange(offsetPoints);
                for (var index = offsetPoints.Count; index < interpolationPoints.Count; index++)
                    points.Add(Position3D.Zero);
            }
            else
            {
                // Reaching this branch means offsetPoints has at least as many items as
                // interpolationPoints, so indexing by the interpolation count stays in range.
                for (var index = 0; index < interpolationPoints.Count; index++)
                    points.Add(offsetPoints[index]);
            }

            return points;
        }
    }
}
