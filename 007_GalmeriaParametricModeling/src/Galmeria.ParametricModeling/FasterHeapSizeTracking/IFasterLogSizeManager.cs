namespace Galmeria.ParametricModeling.FasterHeapSizeTracking;

/// <summary>
/// Keeps the heap size of the records in FASTER log memory within the limit.
/// </summary>
internal interface IFasterLogSizeManager : IDisposable
{
	/// <summary>
	/// Adds bytes to the tracked total that is checked against the limit.
	/// </summary>
	void AddTrackedSize(long sizeBytes);
}
