namespace Galmeria.ParametricModeling.FasterHeapSizeTracking;

using Prisarix.Common.Guard;

internal sealed class FasterLogPagesManager<TCacheKey, TCacheValue> :
	IFasterLogPagesManager
where TCacheKey : ISizeTrackable
where TCacheValue : ISizeTrackable
{
	private readonly IFasterLogExtendedOperations _logExtendedOperations;

	public FasterLogPagesManager(IFasterLogExtendedOperations logExtendedOperations)
	{
		ThrowIf.Argument.IsNull(logExtendedOperations, nameof(logExtendedOperations));
		this._logExtendedOperations = logExtendedOperations;
	}

	public bool TryAddNewPageForUse()
	{
		// When setting the capacity value, there may be a page waiting
		// to allocate, because allocation is performed asynchronously
		// after a delay after capacity changes
		if (_logExtendedOperations.PageCountWaitingAllocation > 1)
			return false;

		return _logExtendedOperations.TryIncreaseUsablePageCount();
	}

	public bool TryEvictOldestUsedPage()
	{
		if (!_logExtendedOperations.HasRecordsInMemory)
			return false; // nothing to evict

		// Refuses while more than one page is already queued for eviction, mirroring the
		// allocation guard above.
		if (_logExtendedOperations.PageCountWaitingEviction > 1)
			return false;

		// With a single usable page the count cannot drop any further, so that page is flushed and
		// evicted in place and the call reports success.
		if (_logExtendedOperations.ConfiguredUsablePageCount == 1)
		{
			_logExtendedOperations.FlushAndEvict(true);
			return true;
		}

		return _logExtendedOperations.TryDecreaseUsablePageCountWhenNotLastPage();
	}
}
