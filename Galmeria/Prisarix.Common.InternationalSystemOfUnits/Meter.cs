namespace Prisarix.Common.InternationalSystemOfUnits;

/// <summary>
/// Длина в метрах.
/// </summary>
public readonly record struct Meter(double Value) : IComparable<Meter>
{
    public int CompareTo(Meter other) => Value.CompareTo(other.Value);

    public static Meter Min(Meter left, Meter right) => left.Value <= right.Value ? left : right;

    public static Meter Max(Meter left, Meter right) => left.Value >= right.Value ? left : right;
}
