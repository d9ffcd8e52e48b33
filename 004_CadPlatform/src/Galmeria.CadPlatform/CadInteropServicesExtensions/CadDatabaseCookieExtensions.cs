/*
 * Collects the layer names of a CAD database: it opens the layer table for reading, opens each
 * layer record by id, copies its name into a builder and returns the names as a constant list.
 */
using System;
using Galmeria.CadInterop.Objects.Primitives;
using Galmeria.CadInterop.Services;
using Prisarix.Collections.WriteProtected.Constant.List;
using Guard;

namespace Galmeria.CadPlatform.CadInteropServicesExtensions
{
    /// <summary>
    /// Contains <see cref="CadDatabaseCookie"/> extension methods.
    /// </summary>
    public static class CadDatabaseCookieExtensions
    {
        /// <summary>
        /// Gets containing database layer names.
        /// </summary>
        public static ConstantList<string> GetAvailableLayersNames(
            this CadDatabaseCookie cadDatabaseCookie,
            OpenCadObjectService openService)
        {
            ThrowIf.Argument.IsNull(cadDatabaseCookie, nameof(cadDatabaseCookie));
            
            // The using declaration releases the layer table cookie when the method returns,
            // including when a later step throws.
            using var layerTableCookie = openService.OpenLayerTableOrThrow(cadDatabaseCookie, OpenMode.ForRead);
            var layerTableRecordIds = layerTableCookie.Object.GetTableRecords(true);

            // The capacity is the number of record ids, so the list can end up shorter than this
            // if some records fail to open.
            ConstantList<string>.Builder? layerNamesBuilder =
                ConstantList.CreateBuilder<string>(layerTableRecordIds.Length);
            
            foreach (var layerTableRecordId in layerTableRecordIds)
            {
                // A record that cannot be opened is skipped without error, and its name is left
                // out.
                if (openService
                    .TryOpen(
                        layerTableRecordId,
                        OpenMode.ForRead,
                        out IDbLayerTableRecord? dbLayerTableRecord))
                {
                    layerNamesBuilder.Add(dbLayerTableRecord.Name);
                    // Each record is closed right after its name is read, so no record stays open
                    // during the loop.
                    dbLayerTableRecord.Close();
                }
            }

            return layerNamesBuilder.MoveToConstant();
        }
    }
}
