namespace Galmeria.ParametricModeling.FasterHeapSizeTracking;

/// <summary>
/// Page counts of the FASTER log in memory and the operations that change them.
/// </summary>
internal interface IFasterLogExtendedOperations
{
	uint ConfiguredUsablePageCount { get; }

	uint PageCountWaitingAllocation { get; }

	uint PageCountWaitingEviction { get; }

	bool HasRecordsInMemory { get; }

	void FlushAndEvict(bool wait);

	/// <summary>
	/// Returns false when the page count cannot shrink, including at the last page.
	/// </summary>
	bool TryDecreaseUsablePageCountWhenNotLastPage();

	bool TryIncreaseUsablePageCount();
}
