/*
 * Docking sides for a palette set, where each value is a distinct single bit.
 */
namespace Galmeria.CadPlatform.Palettes;

public enum PaletteSetDockingMode
{
    Left = 1,
    Top = 2,
    Right = 4,
    Bottom = 8
}
