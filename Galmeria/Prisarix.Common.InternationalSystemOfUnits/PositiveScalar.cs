namespace Prisarix.Common.InternationalSystemOfUnits;

/// <summary>
/// Положительный безразмерный множитель (например, масштаб чертежа).
/// </summary>
public readonly record struct PositiveScalar(double Value);
