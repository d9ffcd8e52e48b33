/*
 * Declares a linear-interpolation grip provider for trace graphic symbols, registered through its
 * marker attribute. It holds a product instance transformation provider and a helper that reduces
 * offset points to a fixed pair of grips.
 */
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.BasicData.Grips;
using Galmeria.ModelsRepository.SpaceModel;
using Prisarix.Common.ValueObjects.Common;
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.ModelsRepository.Graph.Adjusting
{
    [TraceGraphicSymbolFamilyGripProvider]
    internal sealed class LinearTraceGraphicSymbolFamilyGripProvider : ITraceGraphicSymbolFamilyGripProvider
    {
        private readonly IConcurrentProductInstanceTransformationProvider _instanceTransformationProvider;

        public LinearTraceGraphicSymbolFamilyGripProvider(IConcurrentProductInstanceTransformationProvider instanceTransformationProvider)
        {
            Guard.ThrowIf.Argument.IsNull(instanceTransformationProvider, nameof(instanceTransformationProvider));
            _instanceTransformationProvider =instanceTransformationProvider;
        }

        public TraceSegmentInterpolation TraceSegmentInterpolation => TraceSegmentInterpolation.Linear;

        /// <summary>
        /// Always returns exactly two points: the first and last for two or more inputs, the single
        /// point followed by Position3D.Zero for one input, and two zero positions for an empty
        /// list.
        /// </summary>
        private static List<Position3D> AdjustOffsetPoints(IReadOnlyList<Position3D> offsetPoints)
        {
            if (offsetPoints.Count > 1)
            {
                return new List<Position3D>() { offsetPoints.First(), offsetPoints.Last() };
            }
            if (offsetPoints.Count == 1)
            {
                return new List<Position3D>() { offsetPoints.First(), Position3D.Zero };
            }
          
            return new List<Position3D>() { Position3D.Zero, Position3D.Zero };
        }
    }
}
