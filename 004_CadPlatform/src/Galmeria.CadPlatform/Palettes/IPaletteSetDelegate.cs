/*
 * Describes the operations on one palette set, which is identified by Id: creating, fetching and
 * deleting its palettes, choosing the active palette, and showing, hiding, raising and restoring
 * the set. Each method works through the CadPaletteManager passed to it.
 */
namespace Galmeria.CadPlatform.Palettes;

public interface IPaletteSetDelegate
{
    PaletteSetId Id { get; }
    bool IsShowed { get; }
    IPalette CreatePalette(CadPaletteManager paletteManager, string name, IPaletteView paletteView);
    IPalette GetPalette(CadPaletteManager paletteManager, PaletteId id);
    void DeletePalette(CadPaletteManager paletteManager, PaletteId paletteId);
    void Show(CadPaletteManager paletteManager);
    void BringToTop(CadPaletteManager paletteManager);
    void Hide(CadPaletteManager paletteManager);
    void Restore(CadPaletteManager paletteManager);
    void SetActivePalette(CadPaletteManager paletteManager, PaletteId paletteId);
    void RestoreAndShow(CadPaletteManager paletteManager);
}
