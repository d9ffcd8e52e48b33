namespace Galmeria.ParametricModeling.FasterHeapSizeTracking;

/// <summary>
/// Object whose upper bound of managed heap size is known.
/// </summary>
internal interface ISizeTrackable
{
	/// <summary>
	/// An upper bound in bytes; the real heap size may be smaller.
	/// </summary>
	long SizeBytes { get; }
}
