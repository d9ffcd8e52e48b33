using Galmeria.CadInterop.Objects.Primitives;
using Galmeria.CadInterop.Services;

namespace Galmeria.CadPlatform.Drawing
{
    /// <summary>
    /// Creates <see cref="TextStyle"/> in drawing.
    /// </summary>
    public interface IConcurrentTextStyleCreator
    {
        /// <summary>
        /// Creates text styles.
        /// </summary>
        void CreateTextStyles(OpenCadObjectService openCadObjectService, CadDocumentCookie currentDocument);
    }
}
