/*
 * Tests the project's parametric graphic records cache, resolved from an opened project. Added
 * records are found by key, remain in the project folder when the project is closed, and are found
 * again after reopening. They are still found after enough large records to exceed the cache's
 * heap limit. Each test instance has its own temporary folder, deleted in Dispose. The Key, Value
 * and AssertValue helpers build and check records with fixed geometry and are also used by
 * FasterHeapSizeTrackingTests.
 */
using Autofac;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ParametricModeling;
using Prisarix.Common.ValueObjects.Common;
using static Prisarix.Common.InternationalSystemOfUnits.Access.ValueObjectsAccess;

namespace Galmeria.Tests;

public sealed class ParametricGraphicRecordsCacheTests : IDisposable
{
    private readonly string _folder = Directory.CreateTempSubdirectory().FullName;

    [Fact]
    public async Task RecordsAreReadBackAndKeptAcrossReopen()
    {
        var folder = _folder;
        await using var plugin = new GalmeriaPlugin();
        plugin.Initialize();

        IConcurrentParametricGraphicRecordsCache closed;
        await using (var project = plugin.OpenProject(folder))
        {
            // closed keeps the cache past the project's disposal so that its later use can be
            // checked.
            var cache = closed = project.Resolve<IConcurrentParametricGraphicRecordsCache>();
            cache.Add(Key(1, ("height", "2")), Value("inlet", 1.5));
            cache.Add(Key(2), Value("outlet", 2.5));
            Assert.True(cache.TryGetValue(Key(1, ("height", "2")), out var value));
            AssertValue("inlet", 1.5, value);
            // The same part with another height value misses, because the variables are part of
            // the key.
            Assert.False(cache.TryGetValue(Key(1, ("height", "3")), out _));
        }

        // Closing the project disposes its cache, so later use throws ObjectDisposedException.
        Assert.Throws<ObjectDisposedException>(() => closed.TryGetValue(Key(2), out _));
        // The records live under ParametricGraphic/ParametricGraphicDataV2 in the project folder,
        // and reopening the same folder reads them back.
        Assert.True(Directory.Exists(Path.Combine(folder, "ParametricGraphic", "ParametricGraphicDataV2")));
        await using (var reopened = plugin.OpenProject(folder))
        {
            var cache = reopened.Resolve<IConcurrentParametricGraphicRecordsCache>();
            Assert.True(cache.TryGetValue(Key(2), out var value));
            AssertValue("outlet", 2.5, value);
        }
    }

    [Fact]
    public async Task RecordsPushedOutOfMemoryToTheDeviceAreStillFound()
    {
        await using var plugin = new GalmeriaPlugin();
        plugin.Initialize();
        await using var project = plugin.OpenProject(_folder);
        var cache = project.Resolve<IConcurrentParametricGraphicRecordsCache>();
        var keys = Enumerable.Range(0, 80).Select(BigKey).ToList();

        // Each value's area is its key's first byte, 0 to 79, so every lookup can be matched to
        // its own key.
        keys.ForEach(key => cache.Add(key, Value("inlet", key.Bytes[0])));

        Assert.All(keys, key =>
        {
            Assert.True(cache.TryGetValue(key, out var value));
            AssertValue("inlet", key.Bytes[0], value);
        });
    }

    /// <summary>
    /// xUnit makes one instance per test, so each test creates and removes its own folder, after
    /// its project and plugin have been disposed.
    /// </summary>
    public void Dispose() => Directory.Delete(_folder, true);

    // 1 MiB of part bytes: 80 of them pass the cache's 64 MiB heap limit.
    private static ParametricGraphicKey BigKey(int part)
    {
        var bytes = new byte[1 << 20];
        // Only the first byte differs between parts, which keeps the 80 keys distinct, since 79
        // fits in a byte.
        bytes[0] = (byte)part;
        return new ParametricGraphicKey(bytes, new Dictionary<string, string>());
    }

    internal static ParametricGraphicKey Key(int part, params (string Name, string Value)[] variables) =>
        new([(byte)part, 7, 7], variables.ToDictionary(v => v.Name, v => v.Value));

    internal static ParametricGraphicValue Value(string connectionPoint, double area)
    {
        // Everything but the connection point name and the area is fixed: origin (1, 2, 3) m, unit
        // axes, and a round section with lengths 0.1 m and 0.2 m.
        var origin = new Position3D(Meter.FromMeter(1), Meter.FromMeter(2), Meter.FromMeter(3));
        Vector3 x = new(1, 0, 0), y = new(0, 1, 0), z = new(0, 0, 1);
        var info = new ConnectionPointInfo(connectionPoint, new TransformationMatrix(ref origin, ref x, ref y, ref z),
            PipeProfileType.RoundSection, Length.CreateOrThrow(Meter.FromMeter(0.1)),
            Length.CreateOrThrow(Meter.FromMeter(0.2)));
        return new ParametricGraphicValue(new Dictionary<string, ConnectionPointInfo> { [connectionPoint] = info },
            Area.CreateOrThrow(SquareMeter.FromSquareMeter(area)));
    }

    internal static void AssertValue(string connectionPoint, double area, ParametricGraphicValue? value)
    {
        Assert.NotNull(value);
        Assert.Equal(area, value.SurfaceArea.SquareMeter.ValueInSquareMeter());
        // The read connection point is compared with a freshly built one, so the check rests on
        // ConnectionPointInfo equality.
        Assert.Equal(Value(connectionPoint, area).ConnectionPoints[connectionPoint], value.ConnectionPoints[connectionPoint]);
    }
}
