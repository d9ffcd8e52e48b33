/*
 * Provides a palette set delegate for a given palette manager and palette set descriptor.
 */
namespace Galmeria.CadPlatform.Palettes;

public interface IPaletteSetDelegateCachedFactory
{
    IPaletteSetDelegate Provide(CadPaletteManager paletteManager, IConcurrentPaletteSetDescriptor paletteSetDescriptor);
}
