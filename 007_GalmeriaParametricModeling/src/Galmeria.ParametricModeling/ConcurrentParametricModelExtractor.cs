/*
 * Turns serialized parametric part bytes plus a map of variable expressions into connection
 * points, a surface area and meshes, doing all CAD work inside executor callbacks. The three
 * extract methods share one path: GetOrAddParametricGraphicRecord builds a key from the bytes and
 * values under a lock and returns the cached result. On a miss it runs NewParametricGraphicRecord
 * and stores the result only when the run finished uncancelled. Inside each callback a part is
 * restored once per byte array instance, given the requested variable expressions, rebuilt and
 * queried. ConvertToMeshes repeats the restore-and-configure steps without the result cache.
 */
#nullable enable
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using Galmeria.CadInterop.ParametricModeling;
using Galmeria.CadPlatform;
using Galmeria.CommonValueObjects;
using Galmeria.Mesh;
using Prisarix.Common.ValueObjects.Common;
using Prisarix.Common.Guard;
using Prisarix.Common.InternationalSystemOfUnits.Access;
using Galmeria.ModelsRepository.DataProvider;

namespace Galmeria.ParametricModeling;

[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
internal sealed partial class ConcurrentParametricModelExtractor : IConcurrentParametricModelExtractor
{
    private readonly IConcurrentCadContextExecutor _cadContextExecutor;
    private readonly IConcurrentParametricGraphicRecordsCache _parametricGraphicRecordsCache;
    /// <summary>
    /// Held across both lookup and extraction, so a concurrent caller with the same key waits and
    /// then finds the stored value instead of extracting again.
    /// </summary>
    private readonly object _syncRoot = new();

    /// <summary>
    /// Restored parts keyed by the byte array; byte[] compares by reference by default, so only the
    /// same array instance reuses a restored part. That part is reused across calls with different
    /// variable values.
    /// </summary>
    private readonly Dictionary<byte[], ParametricGraphicBlockTableRecord> _parametricGraphicBlockTableRecords =
        new();

    /// <summary>
    /// Both dependencies are required; a null throws before any field is assigned.
    /// </summary>
    public ConcurrentParametricModelExtractor(IConcurrentCadContextExecutor cadContextExecutor,
        IConcurrentParametricGraphicRecordsCache parametricGraphicRecordsCache)
    {
        Guard.ThrowIf.Argument
            .IsNull(cadContextExecutor);
        Guard.ThrowIf.Argument
            .IsNull(parametricGraphicRecordsCache);

        _cadContextExecutor = cadContextExecutor;
        _parametricGraphicRecordsCache = parametricGraphicRecordsCache;
    }

    public IReadOnlyList<string> ExtractPlanarSketchesNames(CancellationToken cancellationToken, byte[] byteArray,
        IReadOnlyDictionary<string, string> variablesValues)
    {
        Guard.ThrowIf.Argument
            .IsNull(byteArray);
        Guard.ThrowIf.Argument
            .IsNull(variablesValues);

        // Only sketches that yielded a connection point are named, because names come from the
        // connection-point dictionary; order follows that dictionary's enumeration.
        return GetOrAddParametricGraphicRecord(cancellationToken, byteArray, variablesValues)
            .ConnectionPoints
            .Select(p => p.Value.Name)
            .ToList();
    }

    public IReadOnlyDictionary<string, ConnectionPointInfo> ExtractConnectionPoints(CancellationToken cancellationToken,
        byte[] byteArray,
        IReadOnlyDictionary<string, string> variablesValues)
    {
        Guard.ThrowIf.Argument
            .IsNull(byteArray);
        Guard.ThrowIf.Argument
            .IsNull(variablesValues);

        return GetOrAddParametricGraphicRecord(cancellationToken, byteArray, variablesValues).ConnectionPoints;
    }

    public Area ExtractSurfaceArea(CancellationToken cancellationToken, byte[] byteArray,
        IReadOnlyDictionary<string, string> variablesValues)
    {
        Guard.ThrowIf.Argument
            .IsNull(byteArray);
        Guard.ThrowIf.Argument
            .IsNull(variablesValues);

        // Holds Area.Default when the measured area could not be turned into an Area.
        return GetOrAddParametricGraphicRecord(cancellationToken, byteArray, variablesValues).SurfaceArea;
    }

    public IReadOnlyList<ShellEntity> ConvertToMeshes(CancellationToken cancellationToken, byte[] byteArray,
        Color color, IReadOnlyDictionary<string, string> variablesValues)
    {
        Guard.ThrowIf.Argument
            .IsNull(byteArray);
        Guard.ThrowIf.Argument
            .IsNull(color);
        Guard.ThrowIf.Argument
            .IsNull(variablesValues);

        List<ShellEntity> result = new();
        // A cancellation, a failed restore or a failed conversion leaves result empty rather than
        // throwing. Variables are rewritten on each call, so the meshes match variablesValues even
        // though the restored part is shared.
        _cadContextExecutor.Execute(env =>
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            if (!TryRestore3DPartIfNecessary(byteArray, env.Mc3DPartsManipulator, out ParametricGraphicBlockTableRecord? parametricGraphicBlockTableRecord))
            {
                return;
            }

            SetUpParametricGraphicVariables(cancellationToken, env.Mc3DPartsManipulator, parametricGraphicBlockTableRecord, variablesValues);
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            Guid partId = parametricGraphicBlockTableRecord.PartId;
            if (!env.Mc3DPartsManipulator.TryConvertToMeshes(partId, out IReadOnlyList<Galmeria.CadInterop.Objects.Primitives.Mesh>? meshes))
            {
                return;
            }

            // CAD vertices are in millimetres; ToMesh converts each coordinate to metres and
            // passes the face list through unchanged.
            result.AddRange(meshes.Select(mesh => ToMesh(mesh, color)));
        }, cancellationToken);
        return result;
    }

    private ParametricGraphicValue GetOrAddParametricGraphicRecord(CancellationToken cancellationToken, byte[] byteArray,
        IReadOnlyDictionary<string, string> variablesValues)
    {
        ParametricGraphicKey parametricGraphicKey = new(byteArray, variablesValues);
        lock (_syncRoot)
        {
            if (_parametricGraphicRecordsCache.TryGetValue(parametricGraphicKey,
                    out ParametricGraphicValue? parametricGraphicValue))
            {
                return parametricGraphicValue;
            }

            // A cancelled run or failed restore yields empty connection points and the default
            // area. That value is returned to this caller but not cached, so the next call with
            // the same key retries.
            parametricGraphicValue = NewParametricGraphicRecord(cancellationToken, byteArray, variablesValues, out bool isExtracted);
            if (isExtracted)
            {
                _parametricGraphicRecordsCache.Add(parametricGraphicKey, parametricGraphicValue);
            }
            return parametricGraphicValue;
        }
    }

    private ParametricGraphicValue NewParametricGraphicRecord(CancellationToken cancellationToken, byte[] byteArray,
        IReadOnlyDictionary<string, string> variables, out bool isExtracted)
    {
        IReadOnlyDictionary<string, ConnectionPointInfo> connectionPoints = ImmutableDictionary<string, ConnectionPointInfo>.Empty;
        // Stays zero when the area query fails; a zero area still counts as a completed extraction
        // if nothing was cancelled.
        double surfaceAreaInDrawingUnits = 0;
        bool extracted = false;
        _cadContextExecutor.Execute(env =>
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            if (!TryRestore3DPartIfNecessary(byteArray, env.Mc3DPartsManipulator,
                    out ParametricGraphicBlockTableRecord? parametricGraphicBlockTableRecord))
            {
                return;
            }

            SetUpParametricGraphicVariables(cancellationToken, env.Mc3DPartsManipulator,
                parametricGraphicBlockTableRecord, variables);

            Guid partId = parametricGraphicBlockTableRecord.PartId;
            if (env.Mc3DPartsManipulator.TryGetSurfaceArea(partId, out double surfaceArea))
            {
                surfaceAreaInDrawingUnits = surfaceArea;
            }

            IReadOnlyList<Guid> planarSketchIds = parametricGraphicBlockTableRecord.PlanarSketches;
            connectionPoints = ExtractConnectionPoints(cancellationToken, env.Mc3DPartsManipulator, planarSketchIds);
            // Set last, so cancellation during variable setup or sketch reading keeps partial or
            // empty data out of the cache.
            extracted = !cancellationToken.IsCancellationRequested;
        }, cancellationToken);

        isExtracted = extracted;
        // Drawing units are taken as square millimetres, e.g. 2,000,000 becomes 2 m²; if
        // Area.TryCreate rejects the value, Area.Default is used.
        return new ParametricGraphicValue(connectionPoints,
            Area.TryCreate(
                ValueObjectsAccess.SquareMeter
                    .FromSquareMillimeter(surfaceAreaInDrawingUnits), out Area area)
                ? area
                : Area.Default);
    }

    private bool TryRestore3DPartIfNecessary(byte[] bytes, Mc3DPartsManipulator manipulator,
        [MaybeNullWhen(false)] out ParametricGraphicBlockTableRecord parametricGraphicBlockTableRecord)
    {
        if (_parametricGraphicBlockTableRecords.TryGetValue(bytes, out parametricGraphicBlockTableRecord))
        {
            return true;
        }

        // A failed restore caches nothing, so a later call with the same array tries again.
        if (!manipulator.Restore3DPartFromBytes(bytes, out Galmeria.CadInterop.Objects.Primitives.ObjectId partBlockTableRecordId, out ParametricModelingImportResult result))
        {
            parametricGraphicBlockTableRecord = null;
            return false;
        }

        // Keeps only identifiers, so later calls read the live variables and sketches back from
        // the manipulator.
        parametricGraphicBlockTableRecord = new ParametricGraphicBlockTableRecord(partBlockTableRecordId, result.PartId, result.Variables.Select(v => v.VariableId).ToList(), result.PlanarSketches.Select(s => s.ObjectId).ToList());
        _parametricGraphicBlockTableRecords.Add(bytes, parametricGraphicBlockTableRecord);
        return true;
    }

    private static void SetUpParametricGraphicVariables(CancellationToken cancellationToken, Mc3DPartsManipulator manipulator, ParametricGraphicBlockTableRecord parametricGraphicBlockTableRecord, IReadOnlyDictionary<string, string> newVariableValues)
    {
        bool isSomethingRebuild = false;
        Galmeria.CadInterop.Objects.Primitives.ObjectId partBlockTableRecordId = parametricGraphicBlockTableRecord.BlockTableRecordId;
        foreach (Guid variableId in parametricGraphicBlockTableRecord.Variables)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            // Variables the manipulator cannot find, names absent from newVariableValues, and
            // expressions equal ignoring case are left untouched.
            if (!manipulator.TryGetVariable(partBlockTableRecordId, variableId, out Variable? variable))
            {
                continue;
            }

            if (!newVariableValues.TryGetValue(variable.Name, out string? variableExpression))
            {
                continue;
            }

            if (variable.Expression.Equals(variableExpression, StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }

            // The flag is raised whatever TrySetVariableExpression returns, so a rebuild follows
            // any attempted change.
            manipulator.TrySetVariableExpression(partBlockTableRecordId, variable.VariableId, variableExpression);
            isSomethingRebuild = true;
        }

        // One rebuild runs after all variables are set, and only if any changed: with part A="10",
        // B="15" and input A="10", B="20", only B is set and one rebuild runs.
        if (!isSomethingRebuild)
        {
            return;
        }
        // A cancellation inside the loop returns earlier; this check skips the rebuild when
        // cancellation arrives after the last variable.
        if (cancellationToken.IsCancellationRequested)
        {
            return;
        }
        manipulator.RebuildContent(parametricGraphicBlockTableRecord.PartId);
    }

    private static IReadOnlyDictionary<string, ConnectionPointInfo> ExtractConnectionPoints(CancellationToken cancellationToken, Mc3DPartsManipulator manipulator, IReadOnlyList<Guid> planarSketchIds)
    {
        Dictionary<string, ConnectionPointInfo> connectionPoints = new();
        foreach (Guid planarSketchId in planarSketchIds)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                // Partial results are dropped on cancellation; the caller also marks such a run as
                // not extracted.
                return ImmutableDictionary<string, ConnectionPointInfo>.Empty;
            }

            if (!manipulator.TryGetPlanarSketch(planarSketchId, out PlanarSketch? sketch))
            {
                continue;
            }

            ConnectionPointInfo? connectionPoint = ToConnectionPoint(sketch);
            if (connectionPoint is null)
            {
                continue;
            }
            // When two sketches share a name, the first one's connection point is kept.
            connectionPoints.TryAdd(sketch.Name, connectionPoint);
        }

        return connectionPoints;
    }

    private static ShellEntity ToMesh(Galmeria.CadInterop.Objects.Primitives.Mesh mesh, Color color)
    {
        return new ShellEntity(new Galmeria.Mesh.Mesh(mesh.Vertices.Select(v => new Position3D(ValueObjectsAccess.Meter.FromMillimeter(v.X), ValueObjectsAccess.Meter.FromMillimeter(v.Y), ValueObjectsAccess.Meter.FromMillimeter(v.Z))).ToList(), mesh.Faces), color);
    }

    private static ConnectionPointInfo? ToConnectionPoint(PlanarSketch planarSketch)
    {
        // The first contour that is a polyline or circle decides the result, even when that
        // attempt returns null. Other contour kinds are skipped, and line contours are tried only
        // when no such contour exists.
        foreach (IPlanarSketchContour sketchContour in planarSketch.Contours)
        {
            if (sketchContour is PolylinePlanarSketchContour polylinePlanarSketchContour)
            {
                Position3D[] points = polylinePlanarSketchContour.Points.Select(ToPosition3D).ToArray();

                return TryCreateFromPolyline(planarSketch, points);
            }

            if (sketchContour is CirclePlanarSketchContour circlePlanarSketchContour)
            {
                return TryCreateFromCircleArc(planarSketch, circlePlanarSketchContour);
            }
        }

        return TryCreateFromLines(planarSketch);
    }

    private static ConnectionPointInfo? TryCreateFromCircleArc(PlanarSketch planarSketch, CirclePlanarSketchContour circlePlanarSketchContour)
    {
        // Diameter is twice the radius in millimetres, converted to metres: radius 25 gives 50 mm,
        // 0.05 m. Width and height both use it, and a value Length.TryCreate rejects means no
        // connection point.
        if (!Length.TryCreate(ValueObjectsAccess.Meter.FromMillimeter(2 * circlePlanarSketchContour.Radius), out Length length))
        {
            return null;
        }

        // The frame's origin is the circle centre and its orientation comes from the sketch's
        // normalized axes and normal.
        TransformationMatrix transformationMatrix = new (ToPosition3D(circlePlanarSketchContour.Center), ToVector3(planarSketch.Axis1), ToVector3(planarSketch.Axis2), ToVector3(planarSketch.Normal));
        return new ConnectionPointInfo(planarSketch.Name, transformationMatrix, PipeProfileType.RoundSection, length, length);
    }
    
    private static ConnectionPointInfo? TryCreateFromLines(PlanarSketch planarSketch)
    {
        // Exactly four line contours are required; any other count yields null.
        List<(Position3D, Position3D)> lines = planarSketch.Contours.OfType<LinePlanarSketchContour>().Select(c => (ToPosition3D(c.StartPoint), ToPosition3D(c.EndPoint))).ToList();
        if (lines.Count != 4)
        {
            return null;
        }

        // Chains the lines into a loop, starting at the first line's end point. Each step takes a
        // remaining line touching the last point within the metre epsilon and appends its far end.
        // E.g. (0,0)-(1,0), (1,0)-(1,1), (0,1)-(1,1), (0,1)-(0,0) give (1,0), (1,1), (0,1), (0,0).
        List<Position3D> points = new(4) { lines[0].Item2 };
        lines.RemoveAt(0);
        while (lines.Any())
        {
            Position3D previousPoint = points[^1];
            int index = lines.FindIndex(l => previousPoint.Equals(l.Item1, ValueObjectsAccess.Meter.Epsilon));
            if (index != -1)
            {
                points.Add(lines[index].Item2);
            }
            else
            {
                // Lines may run in either direction, so a match on a line's end point appends its
                // start point instead.
                index = lines.FindIndex(l => previousPoint.Equals(l.Item2, ValueObjectsAccess.Meter.Epsilon));
                if (index != -1)
                {
                    points.Add(lines[index].Item1);
                }
                else
                {
                    // No line touches the last point within epsilon, so the contours do not form a
                    // chain and no connection point is made.
                    return null;
                }
            }

            lines.RemoveAt(index);
        }

        return TryCreateFromPolyline(planarSketch, points);
    }

    private static Position3D ToPosition3D(Galmeria.CadInterop.Objects.Primitives.CadPoint3D point)
    {
        // Each coordinate is converted separately from millimetres to metres.
        return new Position3D(ValueObjectsAccess.Meter.FromMillimeter(point.X), ValueObjectsAccess.Meter.FromMillimeter(point.Y), ValueObjectsAccess.Meter.FromMillimeter(point.Z));
    }

    private static Vector3 ToVector3(Galmeria.CadInterop.Objects.Primitives.CadVector3D vector)
    {
        // Normalizing makes the frame independent of the sketch axes' lengths.
        return new Vector3(vector.X, vector.Y, vector.Z)
            .Normalize(ZeroVectorStrategy.ForceDirectionToZAxisPositiveHalfAxis);
    }

    /// <summary>
    /// Identifiers captured when a part is restored, reused by later calls for the same byte array
    /// instead of restoring again.
    /// </summary>
    private sealed record ParametricGraphicBlockTableRecord(Galmeria.CadInterop.Objects.Primitives.ObjectId BlockTableRecordId, Guid PartId, IReadOnlyList<Guid> Variables, IReadOnlyList<Guid> PlanarSketches);
}
