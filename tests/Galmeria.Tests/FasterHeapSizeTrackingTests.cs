/*
 * Tests the FASTER-based storage for parametric graphic records. This covers a store that tracks
 * the heap size of its records and moves them out of memory past a limit, the page manager that
 * picks what to evict, and the equality comparer and serializers of ParametricGraphicKey and
 * ParametricGraphicValue. Keys and values come from the Key and Value helpers of
 * ParametricGraphicRecordsCacheTests, imported statically, and the log files go to a temporary
 * folder.
 */
using Autofac;
using FASTER.core;
using Galmeria.ParametricModeling;
using Galmeria.ParametricModeling.FasterHeapSizeTracking;
using static Galmeria.Tests.ParametricGraphicRecordsCacheTests;

namespace Galmeria.Tests;

public sealed class FasterHeapSizeTrackingTests
{
    [Fact]
    public async Task StorePastItsSmallHeapLimitMovesRecordsOutOfMemoryUntilBackUnderIt()
    {
        // The assertions use limit + epsilon = 73 728 bytes as the amount that must be added, and
        // limit − epsilon = 57 344 bytes as the size the tracker must end at or below.
        const long limit = 64 << 10, epsilon = 8 << 10;
        var folder = Directory.CreateTempSubdirectory().FullName;
        await using var plugin = new GalmeriaPlugin();
        plugin.Initialize();
        // The open project supplies the log size manager creator from its container; the store
        // itself is built by hand around it.
        await using var project = plugin.OpenProject(folder);
        using var log = Devices.CreateLogDevice(Path.Combine(folder, "hlog.log"));
        using var objectLog = Devices.CreateLogDevice(Path.Combine(folder, "hlog.obj.log"));
        // MemorySize 1 << 15 = 32 768 bytes with 512-byte pages gives an in-memory log of 64
        // pages; the comparer and serializers are the ones tested further down.
        using var settings = new FasterKVSettings<ParametricGraphicKey, ParametricGraphicValue>
        {
            LogDevice = log,
            ObjectLogDevice = objectLog,
            MemorySize = 1 << 15,
            PageSize = 512,
            EqualityComparer = new ParametricGraphicKeyEqualityComparer(),
            KeySerializer = () => new ParametricGraphicKeyObjectSerializer(),
            ValueSerializer = () => new ParametricGraphicValueObjectSerializer()
        };
        var tracker = new SizeTracker(limit, epsilon);
        var store = new FasterStorageWithSizeTracking<ParametricGraphicKey, ParametricGraphicValue>(settings,
            project.Resolve<IConcurrentFasterLogSizeManagerCreator<ParametricGraphicKey, ParametricGraphicValue>>(),
            tracker);

        // A record of about 11 KB: the seventh passes the limit.
        var added = 0L;
        // Disposing the session ends the upserts before the size is checked.
        using (var session = store.NewSession())
        {
            for (var i = 0; i < 7; i++)
            {
                var key = Key(i, ("filler", new string('x', 5000)));
                var value = Value("inlet", i);
                // The sum of the records' SizeBytes is kept to show that more than limit + epsilon
                // went in.
                added += key.SizeBytes + value.SizeBytes;
                session.Upsert(key, value);
            }
        }

        Assert.True(added > limit + epsilon);
        // The tracker must end no higher than limit − epsilon, not just under the limit, so
        // records are expected to be moved out until that margin is free.
        Assert.True(tracker.UsedSize <= limit - epsilon);
        // Disposed by hand here, before the using declarations release the settings, devices,
        // project and plugin in reverse order of declaration.
        await store.DisposeAsync();
    }

    [Fact]
    public void NothingIsLeftToEvictOnceTheRecordsAreFlushedAndEvictedToTheDevice()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        // This constructor creates the log devices inside folder and, with deleteDirOnDispose,
        // removes the folder when the settings are disposed.
        using var settings = new FasterKVSettings<ParametricGraphicKey, ParametricGraphicValue>(folder, deleteDirOnDispose: true)
        {
            MemorySize = 1 << 15,
            PageSize = 512,
            EqualityComparer = new ParametricGraphicKeyEqualityComparer(),
            KeySerializer = () => new ParametricGraphicKeyObjectSerializer(),
            ValueSerializer = () => new ParametricGraphicValueObjectSerializer()
        };
        using var store = new FasterKV<ParametricGraphicKey, ParametricGraphicValue>(settings);
        // The page manager sees the store's log only through FasterLogExtendedOperations.
        var pages = new FasterLogPagesManager<ParametricGraphicKey, ParametricGraphicValue>(
            new FasterLogExtendedOperations<ParametricGraphicKey, ParametricGraphicValue>(store.Log));
        using (var session = store.For(new SimpleFunctions<ParametricGraphicKey, ParametricGraphicValue>())
            .NewSession<SimpleFunctions<ParametricGraphicKey, ParametricGraphicValue>>())
            session.Upsert(Key(1), Value("inlet", 1));

        // FlushAndEvict writes every page to the device and drops them from memory, waiting until
        // it is done, so no page is left for TryEvictOldestUsedPage, which must return false.
        store.Log.FlushAndEvict(wait: true);

        Assert.False(pages.TryEvictOldestUsedPage());
    }

    [Fact]
    public void KeysAreEqualByBytesAndVariablesWhateverTheirOrder()
    {
        var comparer = new ParametricGraphicKeyEqualityComparer();
        // Same bytes and variables, with the dictionaries filled in opposite order: the comparer
        // must ignore insertion order for both equality and the 64-bit hash.
        var key = new ParametricGraphicKey([1, 2], new Dictionary<string, string> { ["b"] = "2", ["a"] = "1" });
        var same = new ParametricGraphicKey([1, 2], new Dictionary<string, string> { ["a"] = "1", ["b"] = "2" });
        // Key gives bytes [1, 7, 7], so this key differs in its bytes as well as in the value of
        // b.
        var otherValue = Key(1, ("a", "1"), ("b", "3"));
        var otherBytes = new ParametricGraphicKey([1, 3], new Dictionary<string, string> { ["a"] = "1", ["b"] = "2" });

        Assert.True(comparer.Equals(ref key, ref same));
        Assert.Equal(comparer.GetHashCode64(ref key), comparer.GetHashCode64(ref same));
        Assert.False(comparer.Equals(ref key, ref otherValue));
        Assert.False(comparer.Equals(ref key, ref otherBytes));
        // Only the key with other bytes is checked for a different hash.
        Assert.NotEqual(comparer.GetHashCode64(ref key), comparer.GetHashCode64(ref otherBytes));
    }

    [Fact]
    public void KeyAndValueSurviveSerialization()
    {
        var key = Key(3, ("width", "0.5"), ("height", "2"));
        var value = Value("outlet", 4.25);
        using var stream = new MemoryStream();
        var keySerializer = new ParametricGraphicKeyObjectSerializer();
        var valueSerializer = new ParametricGraphicValueObjectSerializer();
        // The key and the value are written one after the other into one stream and, after
        // rewinding, read back in the same order, so each serializer must read exactly what it
        // wrote.
        keySerializer.BeginSerialize(stream);
        keySerializer.Serialize(ref key);
        keySerializer.EndSerialize();
        valueSerializer.BeginSerialize(stream);
        valueSerializer.Serialize(ref value);
        valueSerializer.EndSerialize();

        stream.Position = 0;
        keySerializer.BeginDeserialize(stream);
        keySerializer.Deserialize(out var readKey);
        keySerializer.EndDeserialize();
        valueSerializer.BeginDeserialize(stream);
        valueSerializer.Deserialize(out var readValue);
        valueSerializer.EndDeserialize();

        Assert.True(new ParametricGraphicKeyEqualityComparer().Equals(ref key, ref readKey));
        // SizeBytes must come out the same after reading, for the key here and for the value
        // below.
        Assert.Equal(key.SizeBytes, readKey.SizeBytes);
        AssertValue("outlet", 4.25, readValue);
        Assert.Equal(value.SizeBytes, readValue.SizeBytes);
    }
}
