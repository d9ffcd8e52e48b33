/*
 * Rewrites named format placeholders as positional ones so that a template can be passed to
 * string.Format.
 */
using System.Text.RegularExpressions;

namespace Prisarix.Common.StringFormatUtils;

public static class StringFormatUtils
{
    /// <summary>
    /// Group 1 is the name and group 2 the optional alignment or format part, so {Width,8:F2}
    /// yields Width and ,8:F2.
    /// </summary>
    private static readonly Regex NamedArgument = new(@"\{(\w+)([,:][^}]*)?\}", RegexOptions.Compiled);

    /// <summary>
    /// Заменяет именованные аргументы формата (<c>{name}</c>) их номерами (<c>{0}</c>) для <see cref="string.Format(string, object?[])"/>.
    /// </summary>
    public static string ReplaceNamedArgumentsByDigits(string format, IReadOnlyDictionary<string, int> argumentIndexes)
    {
        Guard.ThrowIf.Argument.IsNull(format).IsNull(argumentIndexes);

        // Names missing from the dictionary stay as written; with Width mapped to 0, "{Width:F2}
        // m" becomes "{0:F2} m".
        return NamedArgument.Replace(format, match =>
            argumentIndexes.TryGetValue(match.Groups[1].Value, out var index)
                ? "{" + index + match.Groups[2].Value + "}"
                : match.Value);
    }
}
