/*
 * Exposes the page counts of a FASTER log to the pages manager. Usable pages are the buffer size
 * minus the pages held empty, so raising EmptyPageCount by one shrinks usable memory by a page and
 * lowering it grows it.
 */
namespace Galmeria.ParametricModeling.FasterHeapSizeTracking;

using System;
using FASTER.core;
using Prisarix.Common.Guard;

internal sealed class FasterLogExtendedOperations<TKey, TValue> :
	IFasterLogExtendedOperations
where TKey : ISizeTrackable
where TValue : ISizeTrackable
{
	private readonly LogAccessor<TKey, TValue> _logAccessor;

	public FasterLogExtendedOperations(LogAccessor<TKey, TValue> logAccessor)
	{
		ThrowIf.Argument.IsNull(logAccessor, nameof(logAccessor));
		this._logAccessor = logAccessor;
	}

	private int ConfiguredNotEmptyPageCount => _logAccessor.BufferSize - _logAccessor.EmptyPageCount;

	public uint ConfiguredUsablePageCount
	{
		get
		{
			// Throws when every buffer page is held empty, since the usable count would then be
			// zero or negative.
			ThrowIf.Invariant.Failed(ConfiguredNotEmptyPageCount > 0, nameof(ConfiguredNotEmptyPageCount));

			return (uint)ConfiguredNotEmptyPageCount;
		}
	}

	/// <summary>
	/// Example: buffer 8, empty 3 and 4 allocated gives 5 usable, 1 waiting allocation and 0
	/// waiting eviction; negative differences clamp to 0.
	/// </summary>
	public uint PageCountWaitingAllocation => ClampToNonNegativeRange(ConfiguredNotEmptyPageCount - _logAccessor.AllocatedPageCount);

	public uint PageCountWaitingEviction => ClampToNonNegativeRange(_logAccessor.AllocatedPageCount - ConfiguredNotEmptyPageCount);

	public bool HasRecordsInMemory => _logAccessor.HeadAddress != _logAccessor.TailAddress;

	private static uint ClampToNonNegativeRange(int value) => (uint)Math.Max(0, value);

	public void FlushAndEvict(bool wait) => _logAccessor.FlushAndEvict(wait);

	public bool TryDecreaseUsablePageCountWhenNotLastPage()
	{
		if (_logAccessor.EmptyPageCount == _logAccessor.MaxEmptyPageCount)
			return false;

		_logAccessor.EmptyPageCount++;
		return true;
	}

	public bool TryIncreaseUsablePageCount()
	{
		if (_logAccessor.EmptyPageCount == 0)
			return false;

		_logAccessor.EmptyPageCount--;
		return true;
	}
}
