/*
 * Turns PointHistory flag tests into named predicates for point-input handling, each a single
 * HasFlag check or a combination of them.
 */
using Galmeria.CadInterop.Services;
using PointHistory = Galmeria.CadInterop.Services.PointHistory;

namespace Galmeria.CadPlatform;

public static class PointHistoryExtensions
{
    #region Bitmask (32 bits)

    public static bool IsOrthoPoint(this PointHistory pointHistory)
    {
        return pointHistory.HasFlag(PointHistory.OrthoPoint);
    }

    public static bool IsNotMouseInput(this PointHistory pointHistory)
    {
        // True when either the keyboard or the transparent flag is set; a point with neither
        // counts as mouse input.
        return pointHistory.HasFlag(PointHistory.Keyboard) || pointHistory.HasFlag(PointHistory.Transparent);
    }

    public static bool IsOsnappedPoint(this PointHistory pointHistory)
    {
        return pointHistory.HasFlag(PointHistory.Osnapped);
    }

    public static bool InvalidLastPoint(this PointHistory pointHistory)
    {
        // Inverted: returns true when the LastPointValid flag is absent.
        return !pointHistory.HasFlag(PointHistory.LastPointValid);
    }

    public static bool IsAlignedPoint(this PointHistory pointHistory)
    {
        return pointHistory.HasFlag(PointHistory.AlignedPoint);
    }

    #endregion
}
