/*
 * Keeps a per-project, disk-backed cache of parametric graphic records in a FASTER key-value
 * store. The constructor places two log devices and a checkpoint manager under the project
 * directory, builds FASTER settings from them, and wraps those settings in a store that also
 * tracks the size of heap objects. TryGetValue and Add each open a session that is disposed when
 * the call returns, so no session outlives a single call. Disposal releases the store first, then
 * the settings, checkpoint manager, devices and per-thread serializers.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.Core.Container.ProjectScope;
using Galmeria.ParametricModeling.FasterHeapSizeTracking;
using Galmeria.Utils;
using FASTER.core;
using Prisarix.Scaffolding;

namespace Galmeria.ParametricModeling;

[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
internal sealed class ConcurrentParametricGraphicRecordsCache : BaseDisposableAsync, IConcurrentParametricGraphicRecordsCache
{
    private const string ParametricGraphicCacheDirectory = "ParametricGraphicDataV2";

    // See https://microsoft.github.io/FASTER/docs/fasterkv-basics/#in-memory-database
    private const long FasterInternalBufferSize = 64 << 20; // 64 MiB
    /// <summary>
    /// With a 64 MiB buffer and 512-byte pages, the in-memory log holds 67,108,864 / 512 = 131,072
    /// pages.
    /// </summary>
    private const long FasterInternalBufferPageSize = 512; // 512 Bytes

    /// <summary>
    /// Passed with the epsilon below to the SizeTracker the store uses: 64 MiB is 67,108,864 bytes
    /// and 32 KiB is 32,768 bytes.
    /// </summary>
    private const long HeapObjectsSizeLimit = 64 << 20; // 64 MiB
    private const long HeapSizeLimitReachedEpsilon = 32 << 10; // 32 KiB

    private readonly IDevice _logDevice;
    private readonly IDevice _objectLogDevice;
    private readonly DeviceLogCommitCheckpointManager _checkpointManager;
    private readonly FasterKVSettings<ParametricGraphicKey, ParametricGraphicValue> _config;
    private readonly FasterStorageWithSizeTracking<ParametricGraphicKey, ParametricGraphicValue> _store;

    /// <summary>
    /// Each thread gets its own serializer instance, and the settings' factory lambdas return the
    /// calling thread's instance.
    /// </summary>
    private readonly ThreadLocal<ParametricGraphicKeyObjectSerializer> _keyObjectSerializer =
        new(() => new ParametricGraphicKeyObjectSerializer());

    private readonly ThreadLocal<ParametricGraphicValueObjectSerializer> _valueObjectSerializer =
        new(() => new ParametricGraphicValueObjectSerializer());

    private readonly ParametricGraphicKeyEqualityComparer _keyEqualityComparer =
        new();

    public ConcurrentParametricGraphicRecordsCache(
        IProjectLocation projectLocation,
        IConcurrentFasterLogSizeManagerCreator<ParametricGraphicKey, ParametricGraphicValue> logSizeManagerCreator)
    {
        Guard.ThrowIf.Argument.IsNull(logSizeManagerCreator);
        Guard.ThrowIf.Argument.IsNull(projectLocation);

        // NOTE: do not change directory name: any change will lose existing caches
        var path = LongPathManager.NormalizePathWithExtendedPrefixRemoval(
            Path.Combine(projectLocation.Directory, "ParametricGraphic", ParametricGraphicCacheDirectory));

        // Normalization removes the extended prefix and this call adds it back, so the device
        // paths combined from it carry a single prefix.
        path = LongPathManager.AppendExtendedPrefix(path);

        _logDevice = Devices.CreateLogDevice(
            logPath: Path.Combine(path, "ParametricGraphicCache.log"),
            preallocateFile: false,
            deleteOnClose: false,
            capacity: -1,
            recoverDevice: false);

        _objectLogDevice = Devices.CreateLogDevice(
            logPath: Path.Combine(path, "ParametricGraphicCache.object.log"),
            preallocateFile: false,
            deleteOnClose: false,
            capacity: -1,
            recoverDevice: false);

        _checkpointManager = new DeviceLogCommitCheckpointManager(
            new LocalStorageNamedDeviceFactory(
                preallocateFile: false,
                deleteOnClose: false),
            path,
            false,
            null);

        // TryRecoverLatest reloads the newest checkpoint at startup, and RemoveOutdatedCheckpoints
        // keeps older ones from piling up. Records read from the device are copied into the main
        // log, so a repeated read of the same key can be served from memory.
        _config = new FasterKVSettings<ParametricGraphicKey, ParametricGraphicValue>
        {
            LogDevice = _logDevice,
            ObjectLogDevice = _objectLogDevice,
            CheckpointManager = _checkpointManager,
            TryRecoverLatest = true,
            RemoveOutdatedCheckpoints = true,

            ReadCopyOptions = new ReadCopyOptions(ReadCopyFrom.Device, ReadCopyTo.MainLog),

            MemorySize = FasterInternalBufferSize,
            PageSize = FasterInternalBufferPageSize,

            KeySerializer = () => _keyObjectSerializer.Value,
            ValueSerializer = () => _valueObjectSerializer.Value,

            EqualityComparer = _keyEqualityComparer
        };

        _store = new FasterStorageWithSizeTracking<ParametricGraphicKey, ParametricGraphicValue>(
            _config,
            logSizeManagerCreator,
            new SizeTracker(HeapObjectsSizeLimit, HeapSizeLimitReachedEpsilon));
    }

    public bool TryGetValue(
        ParametricGraphicKey key,
        [MaybeNullWhen(false)] out ParametricGraphicValue value)
    {
        Guard.ThrowIf.Argument.IsNull(key);
        using var session = _store.NewSession();

        // A record already in memory completes here; one that must be fetched from disk comes back
        // as pending.
        var result = session.Read(
            key,
            out value);

        if (result.Found)
        {
            return true;
        }

        if (result.IsPending)
        {
            // wait: true blocks until the pending I/O finishes. The using disposes the output
            // iterator on every exit path, including the early return.
            session.CompletePendingWithOutputs(out var outputs, wait: true);
            using var _ = outputs;

            while (outputs.Next())
            {
                var currentResult = outputs.Current;
                if (currentResult.Status.Found)
                {
                    // Only the first found output is returned.
                    value = currentResult.Output;
                    return true;
                }
            }
        }

        // When false is returned, value holds whatever Read left, and MaybeNullWhen(false) tells
        // callers not to use it.
        return false;
    }

    public void Add(ParametricGraphicKey key, ParametricGraphicValue value)
    {
        Guard.ThrowIf.Argument.IsNull(key);
        Guard.ThrowIf.Argument.IsNull(value);

        using var session = _store.NewSession();

        // Upsert inserts the record, or overwrites one whose key _keyEqualityComparer treats as
        // equal.
        session.Upsert(
            key,
            value);
    }

    protected override async ValueTask FreeManagedResourcesAsync()
    {
        // The store is awaited first because it uses the settings, devices and serializers
        // released after it.
        await _store.DisposeAsync().ConfigureAwait(false);
        _config.Dispose();
        _checkpointManager.Dispose();
        _objectLogDevice.Dispose();
        _logDevice.Dispose();
        _keyObjectSerializer.Dispose();
        _valueObjectSerializer.Dispose();
    }
}
