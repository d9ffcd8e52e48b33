using Galmeria.CadInterop.Objects;
using Galmeria.CadInterop.Services;
using Prisarix.Common.InternationalSystemOfUnits;
using Prisarix.Common.ValueObjects.Common;

namespace Galmeria.CadPlatform.CadObjectInheritors
{
    /// <summary>
    /// Represents extents of CAD instance
    /// </summary>
    /// <remarks>
    /// In case of CAD instance is a model space, it may be cut by <see cref="CutDocumentModelSpaceExtentsAttribute"/>
    /// </remarks>
    public sealed class DbExtents
    {
        /// <summary>
        /// Extents maximum values
        /// </summary>
        public Position3D Max { get; private set; }
        /// <summary>
        /// Extents minimum values
        /// </summary>
        public Position3D Min { get; private set; }

        /// <summary>
        /// Constructor of DbExtents
        /// </summary>
        /// <param name="max">Extents maximum values</param>
        /// <param name="min">Extents minimum values</param>
        public DbExtents(Position3D max, Position3D min)
        {
            Max = max;
            Min = min;
        }

        /// <summary>
        /// Extends current extents by provided point
        /// </summary>
        /// <param name="value">Point to update extents by</param>
        public void AddPoint(Position3D value)
        {
            // Each axis is widened on its own, so the box stays axis-aligned. For example, adding
            // (5, -1, 2) to Min (0, 0, 0) and Max (3, 3, 3) gives Min (0, -1, 0) and Max (5, 3,
            // 3).
            var minX = Meter.Min(value.X, Min.X);
            var minY = Meter.Min(value.Y, Min.Y);
            var minZ = Meter.Min(value.Z, Min.Z);
            Min = new Position3D(minX, minY, minZ);

            var maxX = Meter.Max(value.X, Max.X);
            var maxY = Meter.Max(value.Y, Max.Y);
            var maxZ = Meter.Max(value.Z, Max.Z);
            Max = new Position3D(maxX, maxY, maxZ);
        }

        /// <summary>
        /// Extends current extents by provided extents
        /// </summary>
        /// <param name="src">Extents to update extents by</param>
        public void AddExtents(DbExtents src)
        {
            Guard.ThrowIf.Argument.IsNull(src);

            // Adding both corners is enough, because every point of src lies between them.
            AddPoint(src.Max);
            AddPoint(src.Min);
        }
    }
}
