/*
 * Flags enum of CAD platforms in which each value is a distinct bit, so values can combine.
 */
using System;

namespace Galmeria.CadPlatform.Information
{
    /// <summary>
    /// Enumerate cad platforms.
    /// </summary>
    [Flags]
    public enum CadPlatform
    {
        /// <summary>
        /// Zero, meaning no platform bit set.
        /// </summary>
        Unknown = 0,
        [CadProcessName("acad")]
        AutoCad = 1,
        [CadProcessName("ncad")]
        NanoCad = 1 << 1,
        [CadProcessName("bricscad")]
        BricsCad = 1 << 2
    }
}
