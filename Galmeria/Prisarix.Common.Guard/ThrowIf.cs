/*
 * Guard checks that throw when they fail, reached through shared instances on ThrowIf. Argument
 * checks throw argument exceptions, and field and condition checks throw
 * InvalidOperationException. Argument and field checks return their own guard, so calls chain, as
 * in IsNull(format).IsNull(argumentIndexes). CallerArgumentExpression fills in the caller's
 * expression text as the name, so messages name the checked value without it being passed by hand.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Prisarix.Common.Guard;

/// <summary>
/// Проверки аргументов, полей и условий: бросают исключение, когда проверка не пройдена.
/// </summary>
public static class ThrowIf
{
    public static ArgumentGuard Argument { get; } = new();

    public static FieldGuard Field { get; } = new();

    public static ConditionGuard Postcondition { get; } = new("Postcondition");

    public static ConditionGuard Invariant { get; } = new("Invariant");
}

public sealed class ArgumentGuard
{
    internal ArgumentGuard()
    {
    }

    /// <summary>
    /// NotNull tells the nullable analysis that value is non-null once the call returns normally.
    /// </summary>
    public ArgumentGuard IsNull<T>([NotNull] T? value,
        [CallerArgumentExpression(nameof(value))] string? name = null)
    {
        if (value is null)
        {
            throw new ArgumentNullException(name);
        }

        return this;
    }

    /// <summary>
    /// Zero passes and only values below zero throw, with the value attached to the exception.
    /// </summary>
    public ArgumentGuard Negative(long value, [CallerArgumentExpression(nameof(value))] string? name = null) =>
        value < 0 ? throw new ArgumentOutOfRangeException(name, value, "The value is negative") : this;

    /// <summary>
    /// Бросает, если структура-аргумент не инициализирована (<paramref name="isInitialized"/> ложно).
    /// </summary>
    public ArgumentGuard IsStructNotInitialized([DoesNotReturnIf(false)] bool isInitialized,
        [CallerArgumentExpression(nameof(isInitialized))] string? name = null) =>
        isInitialized ? this : throw new ArgumentException("The structure is not initialized", name);
}

public sealed class FieldGuard
{
    internal FieldGuard()
    {
    }

    /// <summary>
    /// A null field is reported as InvalidOperationException, with the field's expression text in
    /// the message.
    /// </summary>
    public FieldGuard IsNull<T>([NotNull] T? value, [CallerArgumentExpression(nameof(value))] string? name = null) =>
        value is null ? throw new InvalidOperationException($"The field {name} is null") : this;
}

/// <summary>
/// Проверка условия, которое должно выполняться: бросает, когда <c>condition</c> ложно.
/// </summary>
public sealed class ConditionGuard
{
    private readonly string _kind;

    /// <summary>
    /// The kind becomes the message prefix, so ThrowIf.Invariant fails with "Invariant failed:
    /// ...".
    /// </summary>
    internal ConditionGuard(string kind)
    {
        _kind = kind;
    }

    /// <summary>
    /// DoesNotReturnIf(false) lets the nullable analysis treat condition as true after the call
    /// returns.
    /// </summary>
    public void Failed([DoesNotReturnIf(false)] bool condition, string message)
    {
        if (!condition)
        {
            throw new InvalidOperationException($"{_kind} failed: {message}");
        }
    }
}
