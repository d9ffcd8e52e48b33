using Prisarix.Common.InternationalSystemOfUnits;

namespace Prisarix.Common.ValueObjects.Common;

/// <summary>
/// Расстояние между точками.
/// </summary>
public readonly record struct Distance(Meter Value);
