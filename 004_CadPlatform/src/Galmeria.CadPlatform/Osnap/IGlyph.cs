using Galmeria.CadInterop.Objects.Primitives;

namespace Galmeria.CadPlatform.Osnap
{
    /// <summary>
    /// Предоставляет graphical glyph для <see cref="ICustomOsnapMode"/>.
    /// </summary>
    public interface IGlyph
    {
        /// <summary>
        /// Sets the location for the glyph.
        /// </summary>
        /// <param name="cadEnvironment">Cad окружение.</param>
        /// <param name="point">Рассчитанная точка привязки.</param>
        void SetLocation(CadEnvironment cadEnvironment, CadPoint3D point);

        /// <summary>
        /// Save drawing method for viewport-specific graphics.
        /// </summary>
        /// <param name="cadEnvironment">Cad окружение.</param>
        /// <param name="viewportDraw">Текущая область просмотра.</param>
        void SubViewportDraw(CadEnvironment cadEnvironment, IGiViewportDraw viewportDraw);
    }
}
