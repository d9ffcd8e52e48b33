using System;
using Galmeria.CadInterop.Jiging;
using Galmeria.CadInterop.Objects;
using Galmeria.CadInterop.Objects.Primitives;
using Galmeria.CadInterop.Services;
using Prisarix.Common.InternationalSystemOfUnits;
using Prisarix.Common.ValueObjects.Common;

namespace Galmeria.CadPlatform.Jiging
{
    /// <inheritdoc cref="Galmeria.CadInterop.Jiging.IJig{T}"/>
    public interface IJig<out T> : IDisposable
        where T : class, ICadDbEntity
    {
        /// <summary>
        /// Gets the jigged angle.
        /// </summary>
        /// <param name="dwgScale">Drawing scale.</param>
        /// <param name="basePoint">Base point. E.g., the centre of a circle in an drag circle operation.</param>
        /// <param name="prompt">Drag prompt, displayed initially and updated as the user presses
        /// CTRL or SHIFT or CTRL+SHIFT.To disable automatic updating
        /// based on (CTRL) and shift (SHIFT), turn off the corresponding ability for
        /// the user input controls member before calling acquire angle.</param>
        /// <param name="cursorType">Cursor.</param>
        /// <param name="inputControls">A set of flags that enables users to temporarily
        /// ignore the current drag prompt by pressing CTRL or SHIFT or both or to specify bulge on an arc.
        /// The drag prompt (described above) indicates to the user what to do and
        /// disabling some inputs can prevent confusion.</param>
        /// <param name="sampler">The sampler.</param>
        /// <param name="angle">The angle.</param>
        DragResult AcquireAngle(
            PositiveScalar dwgScale,
            Position3D basePoint,
            DragPrompt prompt,
            JigCursorType cursorType,
            UserInputControls inputControls, 
            Action<T, Prisarix.Common.ValueObjects.Common.Angle> sampler,
            out Prisarix.Common.ValueObjects.Common.Angle angle);

        /// <summary>
        /// Gets the jigged distance.
        /// </summary>
        /// <param name="dwgScale">The drawing scale.</param>
        /// <param name="basePoint">The base of the distance. E.g., the first point of a line.</param>
        /// <param name="prompt">The prompt.</param>
        /// <param name="cursorType">The cursor type.</param>
        /// <param name="inputControls">The input controls.</param>
        /// <param name="sampler">The sampler.</param>
        /// <param name="distance">The distance.</param>
        DragResult AcquireDistance(
            PositiveScalar dwgScale,
            Position3D basePoint,
            DragPrompt prompt,
            JigCursorType cursorType,
            UserInputControls inputControls,
            Action<T, Prisarix.Common.ValueObjects.Common.Distance> sampler,
            out Prisarix.Common.ValueObjects.Common.Distance distance);

        /// <summary>
        /// Gets the jigged point.
        /// </summary>
        /// <param name="documentCookie">The document.</param>
        /// <param name="dwgScale">The drawing scale.</param>
        /// <param name="prompt">The prompt.</param>
        /// <param name="cursorType">The cursor type.</param>
        /// <param name="inputControls">The input controls.</param>
        /// <param name="sampler">The sampler.</param>
        /// <param name="point">The point.</param>
        /// <param name="monitorData">The associated point monitor data.</param>
        DragResult AcquirePoint(
            CadDocumentCookie documentCookie,
            PositiveScalar dwgScale,
            DragPrompt prompt,
            JigCursorType cursorType,
            UserInputControls inputControls,
            Action<T, Position3D, MonitorData> sampler,
            out Position3D point,
            out MonitorData monitorData);
        
        /// <summary>
        /// Gets the jigged point.
        /// </summary>
        /// <param name="documentCookie">The document.</param>
        /// <param name="dwgScale">The drawing scale.</param>
        /// <param name="basePoint">The base point of the jig.
        /// This prevents the "only base point and last point" restriction of ortho.</param>
        /// <param name="prompt">The prompt.</param>
        /// <param name="cursorType">The cursor type.</param>
        /// <param name="inputControls">The input controls.</param>
        /// <param name="sampler">The sampler.</param>
        /// <param name="point">The point.</param>
        /// <param name="monitorData">The associated point monitor data.</param>
        DragResult AcquirePoint(
            CadDocumentCookie documentCookie,
            PositiveScalar dwgScale,
            Position3D basePoint,
            DragPrompt prompt,
            JigCursorType cursorType,
            UserInputControls inputControls,
            Action<T, Position3D, MonitorData> sampler,
            out Position3D point,
            out MonitorData monitorData);

        /// <summary>
        /// Appends the result of a jig operation to the currently active block table record retaining any
        /// settings established in the associated entity, such as colour, linetype and layer.
        /// </summary>
        /// <returns>Id of entity that was appended.</returns>
        ObjectId Append();
    }
}
