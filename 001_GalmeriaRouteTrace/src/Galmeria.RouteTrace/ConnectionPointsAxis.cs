/*
 * An immutable axis between two connection points with a connected flag, as handed out by the
 * enumerator of ConnectionPointsAxes.
 */
using Galmeria.ModelsRepository.BasicData;

namespace Galmeria.RouteTrace
{
    internal sealed class ConnectionPointsAxis
    {
        public ConnectionPointInstance Begin { get; }
        public ConnectionPointInstance End { get; }
        public bool Connected { get; }

        public ConnectionPointsAxis(ConnectionPointInstance begin, ConnectionPointInstance end, bool isAxisConnected)
        {
            Guard.ThrowIf.Argument.IsNull(end);
            Guard.ThrowIf.Argument.IsNull(begin);
            Begin = begin;
            End = end;
            Connected = isAxisConnected;
        }

        /// <summary>
        /// Compares positions within Meter.Epsilon, the same test AxisDataHolder uses.
        /// </summary>
        public bool IsDegenerate => Begin.Position.Equals(End.Position, Meter.Epsilon);
    }
}
