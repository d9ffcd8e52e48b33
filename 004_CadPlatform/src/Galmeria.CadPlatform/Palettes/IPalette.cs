using Galmeria.CadInterop.CadPalettes;

namespace Galmeria.CadPlatform.Palettes
{
    /// <summary>
    /// Palette.
    /// </summary>
    public interface IPalette
    {
        /// <summary>
        /// Palette id.
        /// </summary>
        PaletteId PaletteId { get; }
    }
}
