/*
 * Non-negative length built through CreateOrThrow; zero is kept, while negative or NaN metres
 * throw ArgumentOutOfRangeException.
 */
using Prisarix.Common.InternationalSystemOfUnits;

namespace Prisarix.Common.ValueObjects.Common;

/// <summary>
/// Неотрицательная длина.
/// </summary>
public sealed record Length
{
    private Length(Meter meter)
    {
        Meter = meter;
    }

    public Meter Meter { get; }

    public static Length CreateOrThrow(Meter meter) =>
        meter.ValueInMeter() >= 0 ? new Length(meter) : throw new ArgumentOutOfRangeException(nameof(meter));
}
