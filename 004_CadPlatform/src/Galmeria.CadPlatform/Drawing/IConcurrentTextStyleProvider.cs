using Galmeria.CadInterop.Objects.Primitives;
using JetBrains.Annotations;

namespace Galmeria.CadPlatform.Drawing
{
    /// <summary>
    /// text style provider.
    /// </summary>
    /// <remarks>
    /// Get text style id in context of current document.
    /// </remarks>
    public interface IConcurrentTextStyleProvider
    {
        /// <summary>
        /// Tries provide text style id.
        /// </summary>
        /// <param name="databaseId">Database Id.</param>
        /// <param name="textStyle">Text style.</param>
        /// <param name="id">Id.</param>
        bool TryGetTextStyleId(
            CadDatabaseId databaseId,
            TextStyle textStyle,
            out ObjectId id);
    }
}
