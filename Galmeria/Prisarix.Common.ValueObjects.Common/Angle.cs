namespace Prisarix.Common.ValueObjects.Common;

/// <summary>
/// Угол в радианах.
/// </summary>
public readonly record struct Angle(double Radians);
