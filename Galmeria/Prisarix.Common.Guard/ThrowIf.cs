using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Prisarix.Common.Guard;

/// <summary>
/// Проверки аргументов, полей и условий: бросают исключение, когда проверка не пройдена.
/// </summary>
public static class ThrowIf
{
    public static ArgumentGuard Argument { get; } = new();
}

public sealed class ArgumentGuard
{
    internal ArgumentGuard()
    {
    }

    public ArgumentGuard IsNull<T>([NotNull] T? value,
        [CallerArgumentExpression(nameof(value))] string? name = null)
    {
        if (value is null)
        {
            throw new ArgumentNullException(name);
        }

        return this;
    }
}
