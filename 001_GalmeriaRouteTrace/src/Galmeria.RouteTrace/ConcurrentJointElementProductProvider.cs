/*
 * Derives joint elements, the angled links between pairs of connection points on one product, from
 * the products in a repository or from supplied connection points. Every path goes through
 * CreateJointElements. A product with exactly two connection points yields simple elements in both
 * directions with zero trunk length. With more points, they are grouped into axes, mirrored end
 * pairs become trunks, and each trunk end is linked to every other point together with the trunk
 * length. The repository scan also classifies each product by its connection count, and
 * GetAxialJointElements filters that result by angle and product before expanding it for a trace.
 */
namespace Galmeria.RouteTrace;

using System.Diagnostics.CodeAnalysis;
using Core.Container.Attributes;
using Core.Container.LifetimeScopes;
using Geometry;
using Geometry.Axes;
using ModelsRepository;
using ModelsRepository.BasicData;
using ModelsRepository.Connection;
using ModelsRepository.DataProvider;
using ModelsRepository.Products;
using ModelsRepository.SpaceModel;
using Prisarix.Collections;
using Prisarix.Collections.WriteProtected.Constant.Dictionary;
using Prisarix.Collections.WriteProtected.ReadOnly.List;
using Prisarix.Common.Guard;
using Prisarix.Common.ValueObjects.Common;
using Prisarix.Extensions;

[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
internal sealed partial class ConcurrentJointElementProductProvider : IConcurrentJointElementProductProvider
{
    // ReSharper disable once InconsistentNaming
    private static readonly PositionWithEpsilonComparer PositionComparer = new();
    /// <summary>
    /// Two is the dividing count: exactly two points give simple elements, more than two go to the
    /// trunk-based path, and fewer give no product type.
    /// </summary>
    private const int ConnectionsCountForSimpleJointElement = 2;

    /// <summary>
    /// Used only by the overload that reads the connection points of a single product instance.
    /// </summary>
    private readonly IConcurrentConnectionPointInstanceFromRepositoryProvider _connectionPointInstanceProvider;

    public ConcurrentJointElementProductProvider(IConcurrentConnectionPointInstanceFromRepositoryProvider
        connectionPointInstanceProvider)
    {
        Guard.ThrowIf.Argument.IsNull(connectionPointInstanceProvider, nameof(connectionPointInstanceProvider));

        _connectionPointInstanceProvider = connectionPointInstanceProvider;
    }

    public IReadOnlyList<AxialJointElement> GetAxialJointElements(IRepositoryReadAccess readAccess,
        ConnectionForJointElement connectionForJointElement,
        TraceInstanceDescription traceDescription, TraceAxisKind traceAxisKind, Angle angle,
        HashSet<ModelId>? usedJointElements)
    {
        Guard.ThrowIf.Argument.IsNull(connectionForJointElement, nameof(connectionForJointElement));
        Guard.ThrowIf.Argument.IsNull(traceDescription, nameof(traceDescription));
        Guard.ThrowIf.Argument.IsNull(readAccess, nameof(readAccess));

        // Every call rescans all products of the repository; only the grouped element lists are
        // needed here, so the product keys are dropped.
        var jointElements = GetJointElements(readAccess).Values;
        var result = new List<AxialJointElement>();
        foreach (var jointElementCollection in jointElements)
        {
            foreach (var jointElement in jointElementCollection)
            {
                // Angles are compared within Angle.Epsilon, so a requested angle that differs only
                // by rounding still matches.
                if (!jointElement.Angle.Equals(angle, Angle.Epsilon))
                {
                    continue;
                }

                // A null set disables this filter, while an empty set rejects every element;
                // otherwise only elements whose product id is in the set pass.
                if (usedJointElements is not null &&
                    !usedJointElements.Contains(jointElement.ProductId))
                {
                    continue;
                }

                // Elements for which the helper finds no variation for this trace description,
                // connection and axis kind are dropped, and one element can contribute several
                // variations.
                if (AxialJointElementHelper.TryCreateJointElementAxialVariationsForTrace(jointElement, traceDescription,
                        connectionForJointElement, traceAxisKind, out var customAxialJointElements))
                {
                    result.AddRange(customAxialJointElements);
                }
            }
        }

        return result;
    }

    public ConstantDictionary<JointElementProduct, IReadOnlyList<JointElement>> GetJointElements(
        IRepositoryReadAccess readAccess)
    {
        Guard.ThrowIf.Argument.IsNull(readAccess, nameof(readAccess));

        var dictionaryBuilder =
            ConstantDictionary.CreateBuilder<JointElementProduct, IReadOnlyList<JointElement>>();

        foreach (var productInstanceFacade in readAccess.GetProducts())
        {
            // Only nested instances that expose both a connection point and a graphic model facade
            // count; the model's transformation gives the point's placement.
            var connectionsList = new List<(ISpaceConnectionPoint, TransformationMatrix)>();

            foreach (var productInstance in productInstanceFacade.NestedInstances)
            {
                if (!productInstance.TryGetPredefinedFacade<ISpaceConnectionPoint>(out var spaceConnectionPoint) ||
                    !productInstance.TryGetPredefinedFacade<ISpaceGraphicModel>(out var spaceModel))
                {
                    continue;
                }

                connectionsList.Add((spaceConnectionPoint, spaceModel.Transformation));
            }

            var jointElements = new List<JointElement>();
            // AddRange runs the deferred sequence once here, so the emptiness check below works on
            // a filled list.
            jointElements.AddRange(CreateJointElements(connectionsList,
                connectionInstance => new ConnectionPointInstance(connectionInstance.Item2, connectionInstance.Item1)));

            // A product is recorded only when it produced at least one element and its type could
            // be classified; otherwise it is absent from the dictionary rather than mapped to an
            // empty list.
            if (!jointElements.IsEmpty() &&
                TryFindJointElementType(connectionsList, out var jointElementType))
            {
                dictionaryBuilder.Add(new JointElementProduct(productInstanceFacade.Id, jointElementType), jointElements);
            }
        }

        return dictionaryBuilder.MoveToConstant();
    }

    public IEnumerable<JointElement> GetJointElements(
        IReadOnlyList<ConnectionPointInstance> connectionPointInstances)
    {
        Guard.ThrowIf.Argument.IsNull(connectionPointInstances, nameof(connectionPointInstances));

        // The sequence is deferred: no element is built until the caller enumerates it, and each
        // enumeration repeats the angle calculations.
        return CreateJointElements(
            connectionPointInstances,
            connectionInstance => connectionInstance);
    }

    public IEnumerable<JointElement> GetJointElements(IRepositoryReadAccess readAccess,
        IReadOnlyProductInstance productInstance)
    {
        Guard.ThrowIf.Argument.IsNull(readAccess, nameof(readAccess));
        Guard.ThrowIf.Argument.IsNull(productInstance, nameof(productInstance));

        // ToList fixes the provider's result, so the index-based access in the two-point path
        // works on a stable list.
        var connectionsList = _connectionPointInstanceProvider.GetConnectionPointsOfProductInstance(readAccess,
            productInstance).ToList();

        return GetJointElements(connectionsList);
    }

    public IReadOnlyList<Position3D> GetUniqueTrunksCentersOfJointElements(IEnumerable<JointElement> jointElements)
    {
        Guard.ThrowIf.Argument.IsNull(jointElements, nameof(jointElements));

        // Positions within the comparer's epsilon count as one, so only the first of several
        // nearby centers is kept and first-seen order is preserved; centers at x=0, x=0 and x=1
        // give two entries.
        var hashSetOfAddedItems = new HashSet<Position3D>(PositionComparer);
        var result = new List<Position3D>();
        foreach (var jointElement in jointElements)
        {
            // Elements for which no trunk center is available are skipped.
            if (!jointElement.TryGetTrunkCenter(out var trunkCenter) ||
                !hashSetOfAddedItems.Add(trunkCenter))
            {
                continue;
            }

            result.Add(trunkCenter);
        }

        return result;
    }

    private static bool TryFindJointElementType(ReadOnlyList<(ISpaceConnectionPoint, TransformationMatrix)> connections,
        out JointElementType jointElementType)
    {
        jointElementType = default;
        // Fewer than two points cannot form a joint, so no type is assigned.
        if (connections.Count < ConnectionsCountForSimpleJointElement)
        {
            return false;
        }

        switch (connections.Count)
        {
            case ConnectionsCountForSimpleJointElement:
            {
                if (!JointElementHelper.TryCalculateJointAngle(connections[0].Item2, connections[1].Item2,
                        out var angle))
                {
                    return false;
                }

                // With two points the type depends on their joint angle: an angle equal to pi
                // within Angle.Epsilon gives Tee and any other angle gives Elbow; if the angle
                // cannot be computed the product gets no type.
                jointElementType = angle.Equals(Angle.Pi, Angle.Epsilon)
                    ? JointElementType.Tee
                    : JointElementType.Elbow;
                break;
            }
            // Three points give Cross and four or more give Bifurcation, without looking at their
            // geometry.
            case 3:
            {
                jointElementType = JointElementType.Cross;
                break;
            }
            default:
            {
                jointElementType = JointElementType.Bifurcation;
                break;
            }
        }

        return true;
    }

    private static IEnumerable<JointElement> CreateJointElements<T>(IReadOnlyList<T> connections,
        Func<T, ConnectionPointInstance> connectionParametersProvider)
    {
        // The two generators exclude each other by count: the simple one yields only for exactly
        // two points and the complex one only for more than two, so at most one contributes.
        return
            CreateSimpleJointElements(connections, connectionParametersProvider)
                .Concat(CreateComplexJointElements(connections, connectionParametersProvider));
    }

    private static IEnumerable<JointElement> CreateComplexJointElements<T>(IReadOnlyList<T> connections,
        Func<T, ConnectionPointInstance> connectionParametersProvider)
    {
        if (connections.Count <= ConnectionsCountForSimpleJointElement)
        {
            yield break;
        }

        // Connection points are grouped into axes by the builder, and trunks are chosen from those
        // axes.
        var connectionPointsAxes = SelectTheMostSeparatedCoaxialConnectionPoints(
            connections.ToReadOnly(),
            connectionParametersProvider);
        var selectedTrunks = SelectTrunksFromAxes(connectionPointsAxes);

        // When no axis qualifies as a trunk, the product yields no complex elements at all.
        if (selectedTrunks.Count == 0)
        {
            yield break;
        }

        foreach (var (trunkFrom, trunkTo) in selectedTrunks)
        {
            var trunkFromMatrix = trunkFrom.Matrix;
            var trunkToMatrix = trunkTo.Matrix;
            // Trunk ends are excluded by equality, so every other connection point counts as a
            // branch of this trunk.
            Predicate<ConnectionPointInstance> notFirstAndNotLast = connection =>
                !connection.Equals(trunkFrom) &&
                !connection.Equals(trunkTo);
            // A trunk is discarded when any branch lies on its axis, tested against the placement
            // of the trunk's end point.
            if (connectionPointsAxes.HasAnyPoint(branch =>
                    notFirstAndNotLast(branch) &&
                    IsBranchOnTrunkAxis(trunkToMatrix, branch.Matrix)))
            {
                continue;
            }

            // The straight distance between the two trunk ends is stored on every element built
            // from this trunk.
            var trunkLength =
                trunkFromMatrix.Translation.DistanceTo(trunkToMatrix.Translation);

            var fromAndTo = ElementsEnumerable.Create(trunkFrom, trunkTo);
            // Each trunk end is linked to each branch, so a trunk with two branches yields up to
            // four elements, fewer where an angle cannot be computed.
            foreach (var connectionFrom in fromAndTo)
            {
                foreach (var connectionTo in connectionPointsAxes.GetConnectionPointsWhere(notFirstAndNotLast))
                {
                    if (!TryCreateJointElement(connectionFrom, connectionTo, trunkLength,
                            out var newJointElement))
                    {
                        continue;
                    }

                    yield return newJointElement;
                }
            }
        }
    }

    private static List<Trunk> SelectTrunksFromAxes(ConnectionPointsAxes axes)
    {
        var result = new List<Trunk>();

        foreach (var axis in axes)
        {
            var begin = axis.Begin;
            var end = axis.End;
            // Degenerate axes and axes already marked as connected cannot serve as trunks.
            if (axis.IsDegenerate || axis.Connected)
            {
                continue;
            }

            // Two ends at the same position within Meter.Epsilon abort the whole selection: trunks
            // already gathered are discarded and none are returned, so the product gets no complex
            // elements.
            if (begin.Matrix.Translation.Equals(end.Matrix.Translation,
                    Prisarix.Common.InternationalSystemOfUnits.Meter.Epsilon))
            {
                result.Clear();
                break;
            }

            // Only ends whose connection parameters are mirrored form a trunk; other axes are
            // skipped without stopping the loop.
            if (!ConnectionPointsHelper.ArePointsMirrored(begin.Parameters, end.Parameters))
            {
                continue;
            }

            result.Add(new Trunk(begin, end));
        }

        return result;
    }

    private static IEnumerable<JointElement> CreateSimpleJointElements<T>(IReadOnlyList<T> connectionInstances,
        Func<T, ConnectionPointInstance> connectionParametersProvider)
    {
        if (connectionInstances.Count != ConnectionsCountForSimpleJointElement)
        {
            yield break;
        }

        var firstConnection = connectionParametersProvider(connectionInstances[0]);
        // With a count of two, index ^1 is the second point.
        var lastConnection = connectionParametersProvider(connectionInstances[^1]);

        // Both directions are tried with zero trunk length, so two points whose angle can be
        // computed yield two elements, one from each side.
        if (TryCreateJointElement(firstConnection, lastConnection, Distance.Zero, out var elementFromFirstToLast))
        {
            yield return elementFromFirstToLast;
        }

        if (TryCreateJointElement(lastConnection, firstConnection, Distance.Zero, out var elementFromLastToFirst))
        {
            yield return elementFromLastToFirst;
        }
    }

    private static bool TryCreateJointElement(ConnectionPointInstance from, ConnectionPointInstance to,
        Distance trunkLength, out JointElement result)
    {
        result = default;

        var fromMatrix = from.Matrix;
        var toMatrix = to.Matrix;

        // Without a computable angle between the two placements no element is produced and the
        // caller skips the pair.
        if (!JointElementHelper.TryCalculateJointAngle(fromMatrix, toMatrix, out var angle))
        {
            return false;
        }

        var fromId = from.FamilyId.TopObjectId.ModelId;
        // Both points must belong to the same top-level model, because the element carries only
        // the model id of the from point.
        Guard.ThrowIf.Invariant.Failed(fromId == to.FamilyId.TopObjectId.ModelId,
            "Connection points from different components");

        result = new JointElement(fromId, angle, from.Parameters, to.Parameters, trunkLength);
        return true;
    }

    private static ConnectionPointsAxes SelectTheMostSeparatedCoaxialConnectionPoints<T>(
        ReadOnlyList<T> connections,
        Func<T, ConnectionPointInstance> connectionParametersProvider)
    {
        // Each connection is converted once and handed to the builder, which forms the axes that
        // trunks are later selected from.
        var builder = ConnectionPointsAxes.CreateBuilder();
        foreach (var connectionInstance in connections)
        {
            var connection = connectionParametersProvider(connectionInstance);
            builder.AddConnection(connection);
        }

        return builder.BuildAxes();
    }
}
