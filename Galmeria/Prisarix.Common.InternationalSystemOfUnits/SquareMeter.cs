namespace Prisarix.Common.InternationalSystemOfUnits;

/// <summary>
/// Площадь в квадратных метрах; создаётся через <see cref="Access.ValueObjectsAccess.SquareMeter"/>.
/// </summary>
public readonly record struct SquareMeter
{
    private readonly double _value;

    internal SquareMeter(double value)
    {
        _value = value;
    }

    public double ValueInSquareMeter() => _value;
}
