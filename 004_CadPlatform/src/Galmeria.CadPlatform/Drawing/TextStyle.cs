namespace Galmeria.CadPlatform.Drawing
{
    /// <summary>
    /// Typeface.
    /// </summary>
    public enum TextStyle
    {
        /// <summary>
        /// ГОСТ 2.304.
        /// </summary>
        [TextStyleName("GOST 2.304", "cw_gost_2304.shx")]
        Gost2304 = 0
    }
}
