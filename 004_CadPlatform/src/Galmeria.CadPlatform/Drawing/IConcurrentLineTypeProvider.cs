using Galmeria.CadInterop.Objects.Primitives;
using Galmeria.CadPlatform.Cookies;
using JetBrains.Annotations;

namespace Galmeria.CadPlatform.Drawing
{
    /// <summary>
    /// lineType provider.
    /// </summary>
    /// <remarks>
    /// Get line id in context of current document.
    /// </remarks>
    public interface IConcurrentLineTypeProvider
    {
        /// <summary>
        /// Provides line id if possible, otherwise returns default line value.
        /// </summary>
        /// <param name="database">Database cookie.</param>
        /// <param name="lineType">Line type.</param>
        /// <returns>Line id.</returns>
        ObjectId GetLineIdOrDefault([NotNull] CadDatabaseCookie database, LineType lineType);
    }
}
