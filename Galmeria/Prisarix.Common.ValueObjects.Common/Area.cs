/*
 * Non-negative area built through CreateOrThrow, which accepts zero and positive values; negatives
 * and NaN fail the >= 0 test and throw ArgumentOutOfRangeException.
 */
using Prisarix.Common.InternationalSystemOfUnits;

namespace Prisarix.Common.ValueObjects.Common;

/// <summary>
/// Неотрицательная площадь.
/// </summary>
public sealed record Area
{
    private Area(SquareMeter squareMeter)
    {
        SquareMeter = squareMeter;
    }

    public SquareMeter SquareMeter { get; }

    public static Area CreateOrThrow(SquareMeter squareMeter) =>
        squareMeter.ValueInSquareMeter() >= 0
            ? new Area(squareMeter)
            : throw new ArgumentOutOfRangeException(nameof(squareMeter));
}
