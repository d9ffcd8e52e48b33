/*
 * Creates a FasterKV store from the given settings and attaches size tracking. Wrappers over the
 * store's log feed a callbacks object whose size manager grows or shrinks the log's usable pages.
 * Sessions from NewSession use those callbacks, so their upserts and deletes are counted.
 */
namespace Galmeria.ParametricModeling.FasterHeapSizeTracking;

using System;
using System.Threading.Tasks;
using FASTER.core;
using Prisarix.Common.Guard;

internal sealed class FasterStorageWithSizeTracking<TKey, TValue> : IAsyncDisposable
where TKey : ISizeTrackable where TValue : class, ISizeTrackable
{
	private readonly FasterKV<TKey, TValue> _storage;
	private readonly FasterSizeTrackingCallbacksForUpsertAndDelete<TKey, TValue> _sizeTrackingCallbacks;

	public FasterStorageWithSizeTracking(FasterKVSettings<TKey, TValue> config, IConcurrentFasterLogSizeManagerCreator<TKey, TValue> logSizeManagerCreator, ISizeTracker heapSizeTracker)
	{
		ThrowIf.Argument.IsNull(config, nameof(config));
		ThrowIf.Argument.IsNull(logSizeManagerCreator, nameof(logSizeManagerCreator));
		ThrowIf.Argument.IsNull(heapSizeTracker, nameof(heapSizeTracker));

		_storage = new FasterKV<TKey, TValue>(config);

		var logExtendedOperations = new FasterLogExtendedOperations<TKey, TValue>(_storage.Log);
		var logEventsSubscriptionProvider = new FasterLogEventsSubscriptionProvider<TKey, TValue>(_storage.Log);

		_sizeTrackingCallbacks = new FasterSizeTrackingCallbacksForUpsertAndDelete<TKey, TValue>(
			logSizeManagerCreator,
			logExtendedOperations,
			logEventsSubscriptionProvider,
			heapSizeTracker);
	}

	/// <summary>
	/// Every session shares the single callbacks instance, so all sessions report to the same size
	/// manager.
	/// </summary>
	public ClientSession<TKey, TValue, TValue, TValue, Empty, FasterSizeTrackingCallbacksForUpsertAndDelete<TKey, TValue>>
		NewSession() => _storage.For<TValue, TValue, Empty>(_sizeTrackingCallbacks).NewSession<FasterSizeTrackingCallbacksForUpsertAndDelete<TKey, TValue>>();

	public async ValueTask DisposeAsync()
	{
		// A fold-over checkpoint is taken and awaited while the store is still alive; only then is
		// the eviction subscription ended and the store disposed.
		await _storage.TakeHybridLogCheckpointAsync(CheckpointType.FoldOver, tryIncremental: false).ConfigureAwait(continueOnCapturedContext: false);
		_sizeTrackingCallbacks.Dispose();
		_storage.Dispose();
	}
}
