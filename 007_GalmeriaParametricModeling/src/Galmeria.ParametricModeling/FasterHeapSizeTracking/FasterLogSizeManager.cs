/*
 * Keeps the in-memory part of a FASTER log near a byte budget. Each size change, whether reported
 * by writers through AddTrackedSize or by the log evicting records, updates the size tracker and
 * then adds or removes usable log pages. The constructor subscribes this object as the eviction
 * observer and runs one adjustment immediately; Dispose ends that subscription. Tracker updates
 * and adjustments run under one lock, since writers and eviction callbacks can arrive from
 * different threads.
 */
namespace Galmeria.ParametricModeling.FasterHeapSizeTracking;

using System;
using Galmeria.Infrastructure.Model.Exceptions;
using FASTER.core;
using Prisarix.Common.Guard;

internal sealed class FasterLogSizeManager<TKey, TValue> : IFasterLogSizeManager, IDisposable, IObserver<IFasterScanIterator<TKey, TValue>> where TKey : ISizeTrackable where TValue : ISizeTrackable
{
	private readonly object _adjustmentLock = new object();
	private readonly IFasterLogPagesManager _logPagesManager;
	private readonly IDisposable _logEvictionsSubscriber;
	private readonly IConcurrentExceptionLogger _exceptionLogger;
	private readonly ISizeTracker _heapSizeTracker;

	public FasterLogSizeManager(
		IFasterLogPagesManager logPagesManager,
		IFasterLogEventsSubscriptionProvider<TKey, TValue> logEventsSubscriptionProvider,
		IConcurrentExceptionLogger exceptionLogger,
		ISizeTracker heapSizeTracker)
	{
		ThrowIf.Argument.IsNull(logPagesManager, nameof(logPagesManager));
		ThrowIf.Argument.IsNull(logEventsSubscriptionProvider, nameof(logEventsSubscriptionProvider));
		ThrowIf.Argument.IsNull(exceptionLogger, nameof(exceptionLogger));
		ThrowIf.Argument.IsNull(heapSizeTracker, nameof(heapSizeTracker));

		_logPagesManager = logPagesManager;
		_exceptionLogger = exceptionLogger;
		_heapSizeTracker = heapSizeTracker;
		// The subscription is made before the first adjustment, so evictions caused by that
		// adjustment already reach OnNext.
		_logEvictionsSubscriber = logEventsSubscriptionProvider.SubscribeEvictions(this);
		AdjustFasterLogConfiguration();
	}

	public void AddTrackedSize(long sizeBytes)
	{
		lock (_adjustmentLock)
		{
			_heapSizeTracker.Add(sizeBytes);
			AdjustFasterLogConfiguration();
		}
	}

	void IObserver<IFasterScanIterator<TKey, TValue>>.OnNext(IFasterScanIterator<TKey, TValue> iter)
	{
		ThrowIf.Argument.IsNull(iter, nameof(iter));

		lock (_adjustmentLock)
		{
			var evictedRecordsSize = CountEvictedRecordsSize(iter);
			// Evicted bytes are subtracted, which may bring the size below the limit and let the
			// adjustment add pages back.
			_heapSizeTracker.Add(-evictedRecordsSize);
			AdjustFasterLogConfiguration();
		}
	}

	void IObserver<IFasterScanIterator<TKey, TValue>>.OnCompleted() { }

	void IObserver<IFasterScanIterator<TKey, TValue>>.OnError(Exception error)
	{
		ThrowIf.Argument.IsNull(error, nameof(error));

		_exceptionLogger.Post(error);
	}

	private static long CountEvictedRecordsSize(IFasterScanIterator<TKey, TValue> iter)
	{
		var size = 0L;

		while (iter.GetNext(out var recordInfo, out var key, out var value))
			size += EvictedRecordSize(recordInfo, key, value);

		return size;
	}

	private static long EvictedRecordSize(RecordInfo info, TKey key, TValue value)
	{
		var size = 0L;

		// Keys always count. A value counts only when the record is not a tombstone, which matches
		// the deleter callbacks that charge a tombstone only for its key.
		if (key != null)
			size += key.SizeBytes;

		// Tombstone record should have null value,
		// because no value was actually saved in the log.
		// But just in case, we will perform the same check.
		if (!info.Tombstone && value != null)
			size += value.SizeBytes;

		return size;
	}

	private void AdjustFasterLogConfiguration()
	{
		var sizeIsOverLimit = _heapSizeTracker.IsOverLimitWithEpsilon;
		var sizeIsBelowLimit = _heapSizeTracker.IsBelowLimitWithEpsilon;

		// Between limit minus epsilon and limit plus epsilon neither branch runs, which keeps
		// pages from being added and removed on every small change.
		if (sizeIsOverLimit)
			EvictOldPages();
		else if (sizeIsBelowLimit)
			AddNewPages();
	}

	private void AddNewPages()
	{
		// Repeats until the size leaves the low band or the pages manager refuses another page, so
		// one call may add several pages.
		do { }
		while (_heapSizeTracker.IsBelowLimitWithEpsilon && _logPagesManager.TryAddNewPageForUse());
	}

	private void EvictOldPages()
	{
		do { }
		while (_heapSizeTracker.IsOverLimitWithEpsilon && _logPagesManager.TryEvictOldestUsedPage());
	}

	public void Dispose() => _logEvictionsSubscriber.Dispose();
}
