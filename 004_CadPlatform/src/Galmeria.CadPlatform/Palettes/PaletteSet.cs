/*
 * Gives access to one palette set. Every operation forwards to the palette set delegate, together
 * with the palette manager captured at construction, so the delegate does the work while this
 * struct only checks arguments. As a ref struct it cannot be boxed, stored in class fields or
 * captured by lambdas, so it lives only within the method that holds it.
 * PaletteSetCachedFactory.Provide builds instances of it.
 */
using Galmeria.CadInterop.CadPalettes;
using Galmeria.CadInterop.Services;

namespace Galmeria.CadPlatform.Palettes
{
    /// <summary>
    /// Представляет целостный набор палитр
    /// </summary>
    public readonly ref struct PaletteSet
    {
        /// <summary>
        /// Handed as the first argument to each delegate call below, so every operation acts
        /// through this one manager.
        /// </summary>
        private readonly CadPaletteManager _paletteManager;
        /// <summary>
        /// Holds the palette set's identity and state; Id and IsShowed read straight from it.
        /// </summary>
        private readonly IPaletteSetDelegate _paletteSetDelegate;

        public PaletteSet(CadPaletteManager paletteManager, IPaletteSetDelegate paletteSetDelegate)
        {
            Guard.ThrowIf.Argument.IsNull(paletteSetDelegate);

            _paletteManager = paletteManager;
            _paletteSetDelegate = paletteSetDelegate;
        }

        /// <summary>
        /// Получает идентификатор целостного набора палитр
        /// </summary>
        public PaletteSetId Id => _paletteSetDelegate.Id;

        /// <summary>
        /// Получает признак: "отображена ли целостный набор палитр"
        /// </summary>
        public bool IsShowed => _paletteSetDelegate.IsShowed;

        /// <summary>
        /// Восстанавливает и отображает целостный набор палитр
        /// </summary>
        public void RestoreAndShow() => _paletteSetDelegate.RestoreAndShow(_paletteManager);

        /// <summary>
        /// Восстанавливает целостный набор палитр, не отображая его
        /// </summary>
        public void Restore() => _paletteSetDelegate.Restore(_paletteManager);

        /// <summary>
        /// Makes the palette with the given id the active one; a null id is rejected before the
        /// delegate is reached.
        /// </summary>
        public void SetActivePalette(PaletteId paletteId)
        {
            Guard.ThrowIf.Argument.IsNull(paletteId);

            _paletteSetDelegate.SetActivePalette(_paletteManager, paletteId);
        }

        /// <summary>
        /// Show, Hide and BringToTop take no arguments to check and forward directly with the
        /// manager.
        /// </summary>
        public void Show() => _paletteSetDelegate.Show(_paletteManager);
        public void Hide() => _paletteSetDelegate.Hide(_paletteManager);
        public void BringToTop() => _paletteSetDelegate.BringToTop(_paletteManager);

        /// <summary>
        /// Both the view and the name are rejected when null; the delegate then creates the palette
        /// and returns it.
        /// </summary>
        public IPalette CreatePalette(string name, IPaletteView paletteView)
        {
            Guard.ThrowIf.Argument.IsNull(paletteView);
            Guard.ThrowIf.Argument.IsNull(name);

            return _paletteSetDelegate.CreatePalette(_paletteManager, name, paletteView);
        }

        /// <summary>
        /// Returns whatever the delegate finds for the id.
        /// </summary>
        public IPalette GetPalette(PaletteId id)
        {
            Guard.ThrowIf.Argument.IsNull(id);

            return _paletteSetDelegate.GetPalette(_paletteManager, id);
        }

        /// <summary>
        /// Removes the palette with this id through the delegate; a null id fails the guard first.
        /// </summary>
        public void DeletePalette(PaletteId paletteId)
        {
            Guard.ThrowIf.Argument.IsNull(paletteId);

            _paletteSetDelegate.DeletePalette(_paletteManager, paletteId);
        }
    }
}
