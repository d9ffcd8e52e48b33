namespace Galmeria.ParametricModeling.FasterHeapSizeTracking;

/// <summary>
/// Running total of tracked heap size against a limit with hysteresis.
/// </summary>
internal interface ISizeTracker
{
	long UsedSize { get; }

	/// <summary>
	/// Both flags can be false while the size sits within epsilon of the limit.
	/// </summary>
	bool IsOverLimitWithEpsilon { get; }

	bool IsBelowLimitWithEpsilon { get; }

	void Add(long size);
}
