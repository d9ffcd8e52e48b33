namespace Guard;

/// <summary>
/// Те же проверки, что и <see cref="Prisarix.Common.Guard.ThrowIf"/>, под именем <c>Guard.ThrowIf</c>.
/// </summary>
public static class ThrowIf
{
    public static Prisarix.Common.Guard.ArgumentGuard Argument => Prisarix.Common.Guard.ThrowIf.Argument;

    public static Prisarix.Common.Guard.FieldGuard Field => Prisarix.Common.Guard.ThrowIf.Field;

    public static Prisarix.Common.Guard.ConditionGuard Postcondition => Prisarix.Common.Guard.ThrowIf.Postcondition;

    public static Prisarix.Common.Guard.ConditionGuard Invariant => Prisarix.Common.Guard.ThrowIf.Invariant;
}
