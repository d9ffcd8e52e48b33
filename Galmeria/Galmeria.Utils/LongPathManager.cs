namespace Galmeria.Utils;

/// <summary>
/// Пути длиннее MAX_PATH: в Windows к ним добавляется префикс <c>\\?\</c>, в других системах он не нужен.
/// </summary>
public static class LongPathManager
{
    private const string ExtendedPrefix = @"\\?\";

    public static string NormalizePathWithExtendedPrefixRemoval(string path)
    {
        Guard.ThrowIf.Argument.IsNull(path);
        return Path.GetFullPath(path.StartsWith(ExtendedPrefix, StringComparison.Ordinal) ? path[ExtendedPrefix.Length..] : path);
    }

    public static string AppendExtendedPrefix(string path)
    {
        Guard.ThrowIf.Argument.IsNull(path);
        return OperatingSystem.IsWindows() && !path.StartsWith(ExtendedPrefix, StringComparison.Ordinal)
            ? ExtendedPrefix + path
            : path;
    }
}
