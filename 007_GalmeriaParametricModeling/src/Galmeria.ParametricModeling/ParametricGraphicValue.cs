/*
 * Holds the cached result for a parametric graphic, namely connection points by name and a surface
 * area. At construction it computes an upper-bound heap size that FASTER size tracking reads
 * through SizeBytes. The size is computed once from the dictionary passed in and stored by
 * reference, so it reflects that dictionary's contents at construction time only.
 */
using Galmeria.ModelsRepository.DataProvider;
using Prisarix.Common.ValueObjects.Common;

namespace Galmeria.ParametricModeling;

/// <summary>
/// Represents the values associated with a parametric graphic, including connection point information and surface area.
/// </summary>
internal sealed record ParametricGraphicValue
    :
    FasterHeapSizeTracking.ISizeTrackable
{
    /// <summary>
    /// Because the record's state lives in private fields, its compiler-generated equality compares
    /// these fields, and the dictionary is compared by reference.
    /// </summary>
    private readonly long _sizeBytes;

    private readonly IReadOnlyDictionary<string, ConnectionPointInfo> _connectionPoints;

    private readonly Area _surfaceArea;

    public ParametricGraphicValue(
        IReadOnlyDictionary<string, ConnectionPointInfo> connectionPoints,
        Area surfaceArea)
    {
        // Both arguments are checked before any field is set, so a failed check leaves no
        // partially built object behind.
        Guard.ThrowIf.Argument.IsNull(surfaceArea);
        Guard.ThrowIf.Argument.IsNull(connectionPoints);

        _connectionPoints = connectionPoints;
        _surfaceArea = surfaceArea;
        // CalculateSize reads ConnectionPoints, so it must run after _connectionPoints is
        // assigned.
        _sizeBytes = CalculateSize();
    }

    /// <summary>
    /// Size of this value in bytes.
    /// </summary>
    public long SizeBytes
        => _sizeBytes;

    /// <summary>
    /// Connection points information.
    /// </summary>
    public IReadOnlyDictionary<string, ConnectionPointInfo> ConnectionPoints
        => _connectionPoints;

    /// <summary>
    /// Graphic surface area.
    /// </summary>
    public Area SurfaceArea
        => _surfaceArea;

    /// <summary>
    /// The estimate combines builders for the dictionary contents and the Area, wrapped in the cost
    /// of this reference-type object.
    /// </summary>
    private long CalculateSize()
    {
        var connectionPointsDictionaryBuilder = GetConnectionPointsDictionarySizeBuilder();

        var surfaceAreaBuilder =
            FasterHeapSizeTracking.HeapSizeUpperBoundBuilderHelper.AreaSizeBuilder();

        return FasterHeapSizeTracking.HeapSizeUpperBoundBuilder
            .ForReferenceType<ParametricGraphicValue>(
                connectionPointsDictionaryBuilder,
                surfaceAreaBuilder)
            .Build();
    }

    private FasterHeapSizeTracking.HeapSizeUpperBoundBuilder
        GetConnectionPointsDictionarySizeBuilder()
    {
        // There are two builders per entry, one for the name string and one for the
        // ConnectionPointInfo. For example, 3 connection points produce 6 builders.
        var builders =
            new FasterHeapSizeTracking.HeapSizeUpperBoundBuilder[2 * ConnectionPoints.Count];

        var index = 0;
        foreach (var (name, connectionPoint) in ConnectionPoints)
        {
            builders[index++] =
                FasterHeapSizeTracking.HeapSizeUpperBoundBuilderHelper.StringSizeBuilder(name);

            builders[index++] =
                FasterHeapSizeTracking.HeapSizeUpperBoundBuilderHelper.ConnectionPointInfoSizeBuilder(
                    connectionPoint);
        }

        // All entry builders are wrapped as contents of the dictionary object itself.
        return FasterHeapSizeTracking.HeapSizeUpperBoundBuilder
            .ForReferenceType<IReadOnlyDictionary<string, ConnectionPointInfo>>(builders);
    }
}
