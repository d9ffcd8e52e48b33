using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Galmeria.CadInterop.Objects;
using Galmeria.CadInterop.Objects.Primitives;
using Galmeria.CadInterop.Services;
using Galmeria.CadPlatform.Cookies;
using Guard;

namespace Galmeria.CadPlatform.CadInteropServicesExtensions
{
    /// <summary>
    /// Contains <see cref="OpenCadObjectService"/> extension methods.
    /// </summary>
    public static class OpenCadObjectServiceExtensions
    {
        /// <summary>
        /// Opens a database block table.
        /// </summary>
        /// <param name="openService">Cad open object service.</param>
        /// <param name="database">Cad database cookie.</param>
        /// <param name="openMode">Open mode.</param>
        /// <returns>Object cookie.</returns>
        /// <exception cref="InvalidOperationException">Following situations are impossible:
        /// <list type="bullet">
        /// <item>-> object does not exist</item>
        /// <item>-> object is on erased state</item>
        /// <item>-> object is opened for write or notify if already opened for notify</item>
        /// </list>
        /// </exception>
        public static CadObjectCookie<IDbBlockTable> OpenBlockTableOrThrow(
            this OpenCadObjectService openService,
            CadDatabaseReadonlyCookie database,
            OpenMode openMode)
        {
            ThrowIf.Argument.IsNull(database, nameof(database));

            var objectId = database.GetDbBlockTableId();
            bool isOpened = openService.TryOpen<IDbBlockTable>(objectId, openMode, out var cadDbObject);

            // A failed open throws instead of returning null, so callers never receive an unopened
            // table.
            ThrowIf.Postcondition.Failed(isOpened, "tableIsOpened");

            // The returned cookie owns the open object. Callers dispose it, as GetSpaceRecordId
            // does with "using", to close the table.
            return cadDbObject.ToCookie();
        }

        /// <summary>
        /// Opens a database named objects dictionary.
        /// </summary>
        /// <param name="openService">Cad open object service.</param>
        /// <param name="database">Cad database cookie.</param>
        /// <param name="openMode">Open mode.</param>
        /// <returns>Object cookie.</returns>
        /// <exception cref="InvalidOperationException">Following situations are impossible:
        /// <list type="bullet">
        /// <item>-> object does not exist</item>
        /// <item>-> object is on erased state</item>
        /// <item>-> object is opened for write or notify if already opened for notify</item>
        /// </list>
        /// </exception>
        public static CadObjectCookie<IDbDictionary> OpenDictionaryOrThrow(
            this OpenCadObjectService openService,
            CadDatabaseReadonlyCookie database,
            OpenMode openMode)
        {
            ThrowIf.Argument.IsNull(database, nameof(database));

            var objectId = database.GetNamedObjectsDictionaryId();
            bool isOpened = openService.TryOpen<IDbDictionary>(objectId, openMode, out var cadDbObject);

            // The same rule applies: a failed open throws, and the caller owns the returned
            // cookie.
            ThrowIf.Postcondition.Failed(isOpened, "dictionaryIsOpened");

            return cadDbObject.ToCookie();
        }

        /// <summary>
        /// Opens a database line type table.
        /// </summary>
        /// <param name="openService">Cad open object service.</param>
        /// <param name="database">Cad database cookie.</param>
        /// <param name="openMode">Open mode.</param>
        /// <returns>Object cookie.</returns>
        /// <exception cref="InvalidOperationException">Following situations are impossible:
        /// <list type="bullet">
        /// <item>-> object does not exist</item>
        /// <item>-> object is on erased state</item>
        /// <item>-> object is opened for write or notify if already opened for notify</item>
        /// </list>
        /// </exception>
        public static CadObjectCookie<IDbLineTypeTable> OpenLineTypeTableOrThrow(
            this OpenCadObjectService openService,
            CadDatabaseReadonlyCookie database,
            OpenMode openMode)
        {
            ThrowIf.Argument.IsNull(database, nameof(database));

            var objectId = database.GetLineTypeTableId();
            bool isOpened = openService.TryOpen<IDbLineTypeTable>(objectId, openMode, out var cadDbObject);

            // The same rule applies: a failed open throws, and the caller owns the returned
            // cookie.
            ThrowIf.Postcondition.Failed(isOpened, "tableIsOpened");

            return cadDbObject.ToCookie();
        }

        /// <summary>
        /// Opens a database layer table.
        /// </summary>
        /// <param name="openService">Cad open object service.</param>
        /// <param name="database">Cad database cookie.</param>
        /// <param name="openMode">Open mode.</param>
        /// <returns>Object cookie.</returns>
        /// <exception cref="InvalidOperationException">Following situations are impossible:
        /// <list type="bullet">
        /// <item>-> object does not exist</item>
        /// <item>-> object is on erased state</item>
        /// <item>-> object is opened for write or notify if already opened for notify</item>
        /// </list>
        /// </exception>
        public static CadObjectCookie<IDbLayerTable> OpenLayerTableOrThrow(
            this OpenCadObjectService openService,
            CadDatabaseReadonlyCookie database,
            OpenMode openMode)
        {
            ThrowIf.Argument.IsNull(database, nameof(database));

            var objectId = database.GetLayerTableId();
            bool isOpened = openService.TryOpen<IDbLayerTable>(objectId, openMode, out var cadDbObject);

            // The same rule applies: a failed open throws, and the caller owns the returned
            // cookie.
            ThrowIf.Postcondition.Failed(isOpened, "tableIsOpened");

            return cadDbObject.ToCookie();
        }

        /// <summary>
        /// Opens a database text style table.
        /// </summary>
        /// <param name="openService">Cad open object service.</param>
        /// <param name="database">Cad database cookie.</param>
        /// <param name="openMode">Open mode.</param>
        /// <returns>Object cookie.</returns>
        /// <exception cref="InvalidOperationException">Following situations are impossible:
        /// <list type="bullet">
        /// <item>-> object does not exist</item>
        /// <item>-> object is on erased state</item>
        /// <item>-> object is opened for write or notify if already opened for notify</item>
        /// </list>
        /// </exception>
        public static CadObjectCookie<IDbTextStyleTable> OpenTextStyleTableOrThrow(
            this OpenCadObjectService openService,
            CadDatabaseReadonlyCookie database,
            OpenMode openMode)
        {
            ThrowIf.Argument.IsNull(database, nameof(database));

            var objectId = database.GetTextStyleTableId();
            bool isOpened = openService.TryOpen<IDbTextStyleTable>(objectId, openMode, out var cadDbObject);

            // The same rule applies: a failed open throws, and the caller owns the returned
            // cookie.
            ThrowIf.Postcondition.Failed(isOpened, "tableIsOpened");

            return cadDbObject.ToCookie();
        }

        /// <summary>
        /// Opens a cad model block table record.
        /// </summary>
        /// <param name="openService">Cad open object service.</param>
        /// <param name="blockTable">Cad block table.</param>
        /// <param name="openMode">Open mode.</param>
        /// <returns>Object cookie.</returns>
        /// <exception cref="InvalidOperationException">Following situations are impossible:
        /// <list type="bullet">
        /// <item>-> object does not exist</item>
        /// <item>-> object is on erased state</item>
        /// <item>-> object is opened for write or notify if already opened for notify</item>
        /// </list>
        /// </exception>
        public static CadObjectCookie<IDbBlockTableRecord> OpenModelSpaceOrThrow(
            this OpenCadObjectService openService,
            IDbBlockTable blockTable,
            OpenMode openMode)
        {
            ThrowIf.Argument.IsNull(blockTable, nameof(blockTable));

            // "*Model_Space" is the standard name of the model-space block table record in a DWG
            // database.
            var objectId = blockTable.GetAt("*Model_Space", false);
            bool isOpened = openService.TryOpen<IDbBlockTableRecord>(objectId, openMode, out var cadDbObject);

            // A failed open throws, and the caller owns the returned cookie.
            ThrowIf.Postcondition.Failed(isOpened, "recordIsOpened");

            return cadDbObject.ToCookie();
        }

        /// <summary>
        /// Opens a database block table records.
        /// </summary>
        /// <param name="openService">Cad open object service.</param>
        /// <param name="blockTable">Cad block table.</param>
        /// <param name="openMode">Open mode.</param>
        /// <returns>Block table records iterator.</returns>
        public static CadDbObjectIterator<IDbBlockTableRecord> OpenTableRecordsOrThrow(
            this OpenCadObjectService openService,
            IDbBlockTable blockTable,
            OpenMode openMode)
        {
            ThrowIf.Argument.IsNull(blockTable, nameof(blockTable));

            // The record ids are collected up front, but each record is opened only as the
            // iterator advances. A record that fails to open throws partway through the
            // enumeration.
            IEnumerable<ObjectId> entityIds = blockTable.GetTableRecords(true);
            return new CadDbObjectIterator<IDbBlockTableRecord>(openService, entityIds.GetEnumerator(), openMode);
        }

        /// <summary>
        /// Opens a database block table records.
        /// </summary>
        /// <param name="openService">Cad open object service.</param>
        /// <param name="blockTableRecordName">Имя записи таблицы блоков.</param>
        /// <param name="blockTable">Таблица блоков.</param>
        /// <param name="openMode">Open mode.</param>
        /// <param name="blockTableRecord">Block table record.</param>
        public static bool TryOpenTableRecordByName(
            this OpenCadObjectService openService,
            string blockTableRecordName,
            IDbBlockTable blockTable,
            OpenMode openMode,
            [MaybeNullWhen(false)] out IDbBlockTableRecord blockTableRecord)
        {
            ThrowIf.Argument.IsNull(blockTable, nameof(blockTable));
            ThrowIf.Argument.IsNull(blockTableRecordName, nameof(blockTableRecordName));

            // The name is checked first, so a missing record returns false instead of throwing.
            // Only an existing record that fails to open throws.
            if (blockTable.Has(blockTableRecordName) == false)
            {
                blockTableRecord = null;
                return false;
            }

            var objectId = blockTable.GetAt(blockTableRecordName, false);
            bool isOpened = openService.TryOpen<IDbBlockTableRecord>(objectId, openMode, out var cadDbObject);
            ThrowIf.Postcondition.Failed(isOpened, "recordIsOpened");
            // This returns the raw open object, not a cookie, so the caller must close it.
            blockTableRecord = cadDbObject;
            return true;
        }

        /// <summary>
        /// Opens dictionary object.
        /// </summary>
        /// <param name="openService">Service to open <see cref="ICadDbObject"/>.</param>
        /// <param name="objectName">Name of opened object.</param>
        /// <param name="dictionary">Dictionary.</param>
        /// <param name="openMode">Open mode.</param>
        public static bool TryOpenObjectByName<T>(
            this OpenCadObjectService openService,
            string objectName,
            IDbDictionary dictionary, 
            OpenMode openMode,
            [MaybeNullWhen(false)] out T openedObject)
            where T: ICadDbObject
        {
            ThrowIf.Argument.IsNull(objectName, nameof(objectName));
            ThrowIf.Argument.IsNull(dictionary, nameof(dictionary));

            if (dictionary.Has(objectName) == false)
            {
                openedObject = default;
                return false;
            }

            var objectId = dictionary.GetAt(objectName);
            // The object is opened as the base type because its actual type is known only after it
            // is opened.
            bool isOpened = openService.TryOpen<ICadDbObject>(objectId, openMode, out var cadDbObject);
            ThrowIf.Postcondition.Failed(isOpened, "objectIsOpened");

            if (cadDbObject is T expectedType)
            {
                // On a type match, the raw open object is handed out, and the caller must close
                // it.
                openedObject = expectedType;
                return true;
            }

            // On a type mismatch, the object is wrapped in a cookie and disposed when the method
            // returns, so it is closed before false is reported.
            using var cookie = cadDbObject.ToCookie();
            openedObject = default;
            return false;
        }

        /// <summary>
        /// Gets cad current space record id.
        /// </summary>
        /// <param name="openService">Service to open cad objects.</param>
        /// <param name="database">Cad database.</param>
        public static ObjectId GetSpaceRecordId(
            this OpenCadObjectService openService,
            CadDatabaseReadonlyCookie database)
        {
            ThrowIf.Argument.IsNull(database, nameof(database));

            // The block table is closed on return; only the record id is passed back to the
            // caller.
            using var blockTableCookie = OpenBlockTableOrThrow(openService, database, OpenMode.ForRead);
            return blockTableCookie.Object.SpaceRecordId();
        }

        /// <summary>
        /// Opens a database block table records.
        /// </summary>
        /// <param name="openService">Cad open object service.</param>
        /// <param name="blockTableRecord">Cad block table record.</param>
        /// <param name="openMode">Open mode.</param>
        /// <returns>Entities iterator.</returns>
        public static CadDbObjectIterator<ICadDbEntity> OpenEntitiesOrThrow(
            this OpenCadObjectService openService,
            IDbBlockTableRecord blockTableRecord,
            OpenMode openMode)
        {
            ThrowIf.Argument.IsNull(blockTableRecord, nameof(blockTableRecord));

            IEnumerable<ObjectId> entityIds = blockTableRecord.NewIterator();
            // Entities are opened one at a time as the iterator advances. An entity that fails to
            // open throws during the enumeration.
            return new CadDbObjectIterator<ICadDbEntity>(openService, entityIds.GetEnumerator(), openMode);
        }

        /// <summary>
        /// Открывает объект.
        /// </summary>
        /// <typeparam name="TObject">Тип объекта.</typeparam>
        /// <param name="openService">Сервис открытия объекта по идентификатору.</param>
        /// <param name="id">Идентификатор объекта.</param>
        /// <param name="openMode">Режим открытия объекта.</param>
        /// <returns>Курсор объекта.</returns>
        public static CadObjectCookie<TObject> OpenOrThrow<TObject>(
            this OpenCadObjectService openService,
            ObjectId id,
            OpenMode openMode)
            where TObject : class, ICadDbObject
        {
            // This is the generic form of the methods above: a failed open throws, and the caller
            // owns the returned cookie.
            bool isOpened = openService.TryOpen<TObject>(id, openMode, out var cadDbObject);
            ThrowIf.Postcondition.Failed(isOpened, "isOpened");

            return cadDbObject.ToCookie();
        }
    }
}
