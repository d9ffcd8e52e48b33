/*
 * Groups connection point instances into axes. The builder takes connections one at a time and
 * merges each into the first existing axis that is coaxial with it, or else starts a new axis
 * whose begin and end are both that point. A connection that lands on an existing end only marks
 * that end as connected, while any other coaxial connection updates the axis ends. The built
 * struct answers predicate queries over axis ends and enumerates ConnectionPointsAxis values.
 */
using Galmeria.Geometry;
using Galmeria.ModelsRepository.BasicData;

namespace Galmeria.RouteTrace
{
    internal readonly partial struct ConnectionPointsAxes
    {
        private readonly List<AxisDataHolder> _axes;

        private ConnectionPointsAxes(List<AxisDataHolder> axes)
        {
            _axes = axes;
        }

        /// <summary>
        /// Returns a struct enumerator, so foreach over the axes needs no interface allocation.
        /// </summary>
        public Enumerator GetEnumerator() => new Enumerator(_axes);

        /// <summary>
        /// A degenerate axis tests the same point twice, which is harmless here because only a yes
        /// or no is returned.
        /// </summary>
        public bool HasAnyPoint(Predicate<ConnectionPointInstance> predicate)
        {
            Guard.ThrowIf.Argument.IsNull(predicate);

            foreach (var axis in _axes)
            {
                if (predicate(axis.Begin) || predicate(axis.End))
                {
                    return true;
                }
            }
            return false;
        }

        public IEnumerable<ConnectionPointInstance> GetConnectionPointsWhere(Predicate<ConnectionPointInstance> predicate)
        {
            Guard.ThrowIf.Argument.IsNull(predicate);

            foreach (var axis in _axes)
            {
                if (predicate(axis.Begin))
                {
                    yield return axis.Begin;
                }

                // A degenerate axis has begin and end at one position, so its end is skipped to
                // avoid yielding the same point twice.
                if (axis.IsDegenerate)
                {
                    continue;
                }

                if (predicate(axis.End))
                {
                    yield return axis.End;
                }
            }
        }

        public static Builder CreateBuilder() => new Builder();

        public struct Enumerator
        {
            private List<AxisDataHolder>.Enumerator _enumerator;

            public Enumerator(List<AxisDataHolder> axes)
            {
                Guard.ThrowIf.Argument.IsNull(axes);
                _enumerator = axes.GetEnumerator();
            }

            public bool MoveNext() => _enumerator.MoveNext();

            public ConnectionPointsAxis Current
            {
                get
                {
                    var axis = _enumerator.Current;
                    // The axis counts as connected when either of its ends was marked connected.
                    return new ConnectionPointsAxis(axis.Begin, axis.End, axis.IsBeginConnected || axis.IsEndConnected);
                }
            }
        }

        public sealed class AxisDataHolder
        {
            /// <summary>
            /// Direction is fixed from the first connection point, so later changes to Begin or End
            /// do not update it.
            /// </summary>
            public readonly Vector3 Direction;

            public ConnectionPointInstance Begin;
            public ConnectionPointInstance End;
            public bool IsBeginConnected;
            public bool IsEndConnected;

            public bool IsDegenerate => Begin.Position.Equals(End.Position, Meter.Epsilon);

            /// <summary>
            /// A new axis starts degenerate, with begin and end set to the same point.
            /// </summary>
            public AxisDataHolder(ConnectionPointInstance connectionPoint)
            {
                Guard.ThrowIf.Argument.IsNull(connectionPoint);

                Begin = connectionPoint;
                End = connectionPoint;
                IsBeginConnected = false;
                IsEndConnected = false;
                Direction = Begin.Direction;
            }
        }

        public readonly partial struct Builder
        {
            /// <summary>
            /// A default(Builder) would leave this list null, so builders must come from the
            /// parameterless constructor, as CreateBuilder does.
            /// </summary>
            private readonly List<AxisDataHolder> _axes;

            public Builder()
            {
                _axes = new List<AxisDataHolder>();
            }

            public void AddConnection(ConnectionPointInstance connection)
            {
                Guard.ThrowIf.Argument.IsNull(connection);

                foreach (var axis in _axes)
                {
                    // Coaxiality is checked only against each axis's begin matrix, and only the
                    // first coaxial axis found receives the connection.
                    if (ConnectionPointsHelper.AreConnectionPointsCoaxial(axis.Begin.Matrix, connection.Matrix))
                    {
                        // A connection that sits on an existing end only sets that end's flag and
                        // leaves the axis extent unchanged.
                        if (TryMarkBeginEndAsConnected(connection.Matrix, axis))
                        {
                            return;
                        }

                        UpdateAxisEnds(axis, connection);
                        return;
                    }
                }

                _axes.Add(new AxisDataHolder(connection));
            }

            /// <summary>
            /// The built axes share this list without copying it, so later AddConnection calls also
            /// change axes that were already built.
            /// </summary>
            public ConnectionPointsAxes BuildAxes() => new ConnectionPointsAxes(_axes);

            /// <summary>
            /// On a degenerate axis, a translation at the shared position marks both ends as
            /// connected.
            /// </summary>
            private static bool TryMarkBeginEndAsConnected(TransformationMatrix transformationMatrix, AxisDataHolder axis)
            {
                var translation = transformationMatrix.Translation;
                var beginLocation = axis.Begin.Position;
                var endLocation = axis.End.Position;
                var hasConnected = false;
                if (translation.Equals(beginLocation, Meter.Epsilon))
                {
                    hasConnected = true;
                    axis.IsBeginConnected = true;
                }

                if (translation.Equals(endLocation, Meter.Epsilon))
                {
                    hasConnected = true;
                    axis.IsEndConnected = true;
                }

                return hasConnected;
            }
        }
    }
}
