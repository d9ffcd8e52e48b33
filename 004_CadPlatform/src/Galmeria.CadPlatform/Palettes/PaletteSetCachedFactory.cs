/*
 * Turns a palette set descriptor into a PaletteSet. It asks the cached delegate factory for that
 * descriptor's delegate and pairs it with the palette manager captured at construction.
 */
using Galmeria.CadInterop.CadPalettes;
using Galmeria.CadInterop.Services;

namespace Galmeria.CadPlatform.Palettes
{
    /// <summary>
    /// Представляет фабрику по созданию целостного набора палитр
    /// </summary>
    public readonly ref struct PaletteSetCachedFactory
    {
        private readonly CadPaletteManager _paletteManager;
        /// <summary>
        /// Supplies the delegate for each descriptor; whether a repeated descriptor gets the same
        /// delegate is up to this factory.
        /// </summary>
        private readonly IPaletteSetDelegateCachedFactory _paletteSetDelegateFactory;

        public PaletteSetCachedFactory(CadPaletteManager paletteManager, IPaletteSetDelegateCachedFactory paletteSetDelegateFactory)
        {
            Guard.ThrowIf.Argument.IsNull(paletteSetDelegateFactory);

            _paletteManager = paletteManager;
            _paletteSetDelegateFactory = paletteSetDelegateFactory;
        }

        /// <summary>
        /// Получает целостный набор палитр
        /// </summary>
        /// <param name="paletteSetDescriptor">Целостный дескриптор целостного набора палитр</param>
        public PaletteSet Provide(IConcurrentPaletteSetDescriptor paletteSetDescriptor)
        {
            Guard.ThrowIf.Argument.IsNull(paletteSetDescriptor);

            // The same manager is passed both to the delegate factory and to the new PaletteSet.
            // As a result, the set's later calls go through the manager that produced its
            // delegate.
            return new PaletteSet(_paletteManager, _paletteSetDelegateFactory.Provide(_paletteManager, paletteSetDescriptor));
        }
    }
}
