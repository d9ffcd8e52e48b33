/*
 * Keeps a running byte count against a limit with a tolerance band: with limit 1000 and epsilon
 * 100 it is over at 1100 or more and below at 900 or less.
 */
namespace Galmeria.ParametricModeling.FasterHeapSizeTracking;

using Prisarix.Common.Guard;

internal sealed class SizeTracker : ISizeTracker
{
	private readonly long _limit;
	private readonly long _epsilon;

	public SizeTracker(long limit, long epsilon)
	{
		ThrowIf.Invariant.Failed(limit >= epsilon, "limit >= epsilon");
		_limit = limit;
		_epsilon = epsilon;
	}

	public long UsedSize { get; private set; }

	public bool IsOverLimitWithEpsilon => UsedSize >= _limit + _epsilon;

	public bool IsBelowLimitWithEpsilon => UsedSize <= _limit - _epsilon;

	public void Add(long size) => UsedSize = checked(UsedSize + size);
}
