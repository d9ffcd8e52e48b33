/*
 * Public factories for the unit types, whose constructors are internal; each wraps the given
 * double without any check.
 */
namespace Prisarix.Common.InternationalSystemOfUnits.Access;

/// <summary>
/// Создание величин системы СИ из чисел.
/// </summary>
public static class ValueObjectsAccess
{
    public static class Meter
    {
        public static InternationalSystemOfUnits.Meter FromMeter(double value) => new(value);
    }

    public static class SquareMeter
    {
        public static InternationalSystemOfUnits.SquareMeter FromSquareMeter(double value) => new(value);
    }
}
