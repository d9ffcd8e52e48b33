/*
 * Hooks FASTER's upsert and delete callbacks so each such change reports its heap-size effect to
 * one size manager, created in the constructor from the given creator. In-place writes report the
 * difference between the new and old value, and appended records report key plus value. In-place
 * deletes report the removed value, and tombstone records report their key. Dispose releases the
 * manager and with it the eviction subscription.
 */
namespace Galmeria.ParametricModeling.FasterHeapSizeTracking;

using System;
using System.Threading;
using FASTER.core;
using Prisarix.Common.Guard;

internal sealed class FasterSizeTrackingCallbacksForUpsertAndDelete<TKey, TValue> :
	SimpleFunctions<TKey, TValue>, IDisposable
	where TKey : ISizeTrackable
	where TValue : class, ISizeTrackable
{
	private readonly IFasterLogSizeManager _logSizeManager;

	public FasterSizeTrackingCallbacksForUpsertAndDelete(
		IConcurrentFasterLogSizeManagerCreator<TKey, TValue> logSizeManagerCreator,
		IFasterLogExtendedOperations logExtendedOperations,
		IFasterLogEventsSubscriptionProvider<TKey, TValue> logEventsSubscriptionProvider,
		ISizeTracker heapSizeTracker)
	{
		ThrowIf.Argument.IsNull(logEventsSubscriptionProvider, nameof(logEventsSubscriptionProvider));
		ThrowIf.Argument.IsNull(logExtendedOperations, nameof(logExtendedOperations));
		ThrowIf.Argument.IsNull(logSizeManagerCreator, nameof(logSizeManagerCreator));
		ThrowIf.Argument.IsNull(heapSizeTracker, nameof(heapSizeTracker));

		_logSizeManager = logSizeManagerCreator.Create(logExtendedOperations, logEventsSubscriptionProvider, heapSizeTracker);
	}

	public override bool ConcurrentWriter(
		ref TKey key,
		ref TValue input,
		ref TValue newValue,
		ref TValue locationToPlaceNewValue,
		ref TValue output,
		ref UpsertInfo upsertInfo)
	{
		ThrowIf.Argument.IsNull(locationToPlaceNewValue, nameof(locationToPlaceNewValue));
		ThrowIf.Argument.IsNull(newValue, nameof(newValue));

		// Exchange writes the new value into the record and returns the previous one, so the delta
		// is new minus old: replacing a 100-byte value with a 160-byte one adds 60.
		var oldCachedValue = Interlocked.Exchange(ref locationToPlaceNewValue, newValue);
		var deltaHeapSize = locationToPlaceNewValue.SizeBytes - oldCachedValue.SizeBytes;
		_logSizeManager.AddTrackedSize(sizeBytes: deltaHeapSize);

		return true;
	}

	public override void PostSingleWriter(
		ref TKey key,
		ref TValue input,
		ref TValue existingValue,
		ref TValue locationToPlaceExistingValue,
		ref TValue output,
		ref UpsertInfo upsertInfo,
		WriteReason reason)
	{
		ThrowIf.Argument.IsNull(locationToPlaceExistingValue, nameof(locationToPlaceExistingValue));
		ThrowIf.Argument.IsNull(key, nameof(key));

		// Copies into the read cache are skipped, so only records written to the main log add size
		// here.
		if (reason == WriteReason.CopyToReadCache)
			return;

		var heapSizeToAdd = key.SizeBytes + locationToPlaceExistingValue.SizeBytes;
		_logSizeManager.AddTrackedSize(heapSizeToAdd);
	}

	public override bool ConcurrentDeleter(ref TKey key, ref TValue valueToDelete, ref DeleteInfo deleteInfo)
	{
		ThrowIf.Argument.IsNull(valueToDelete, nameof(valueToDelete));
		ThrowIf.Argument.IsNull(key, nameof(key));

		_logSizeManager.AddTrackedSize(sizeBytes: -valueToDelete.SizeBytes);

		// For a record flagged invalid the key is subtracted too, so its whole footprint leaves
		// the tracked size.
		if (deleteInfo.RecordInfo.Invalid)
		{
			_logSizeManager.AddTrackedSize(sizeBytes: -key.SizeBytes);
		}

		return true;
	}

	public override void PostSingleDeleter(ref TKey keyForTombstoneRecord, ref DeleteInfo deleteInfo)
	{
		ThrowIf.Argument.IsNull(keyForTombstoneRecord, nameof(keyForTombstoneRecord));

		// A tombstone adds only its key, which matches eviction subtracting no value for
		// tombstones.
		_logSizeManager.AddTrackedSize(sizeBytes: keyForTombstoneRecord.SizeBytes);
	}

	public void Dispose() => _logSizeManager.Dispose();
}
