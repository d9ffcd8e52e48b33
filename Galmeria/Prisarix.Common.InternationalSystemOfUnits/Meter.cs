/*
 * Length in metres wrapping a raw double, with an internal constructor, so outside code creates it
 * through ValueObjectsAccess.Meter. On equal values, Min and Max both return left.
 */
namespace Prisarix.Common.InternationalSystemOfUnits;

/// <summary>
/// Длина в метрах; создаётся через <see cref="Access.ValueObjectsAccess.Meter"/>.
/// </summary>
public readonly record struct Meter
{
    private readonly double _value;

    internal Meter(double value)
    {
        _value = value;
    }

    public double ValueInMeter() => _value;

    public static Meter Min(Meter left, Meter right) => left._value <= right._value ? left : right;

    public static Meter Max(Meter left, Meter right) => left._value >= right._value ? left : right;
}
