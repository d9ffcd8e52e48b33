// Stand-in for the CAD host's database objects (Galmeria.CadInterop.Objects*): the interfaces of opened
// database objects, ids, documents, databases and selections. Only the members that the plug-in calls.
using Galmeria.CadInterop.Objects.Primitives;

namespace Galmeria.CadInterop.Objects
{
    public interface ICadDbObject
    {
        void Close();
    }

    public interface ICadDbEntity : ICadDbObject;

    public interface ICadDbObjectReadOnly;

    public interface IDbBlockTable : ICadDbObject
    {
        ObjectId SpaceRecordId();
        ObjectId[] GetTableRecords(bool skipErased);
        bool Has(string name);
        ObjectId GetAt(string name, bool openErased);
    }

    public interface IDbBlockTableRecord : ICadDbObject
    {
        IEnumerable<ObjectId> NewIterator();
    }

    public interface IDbDictionary : ICadDbObject
    {
        bool Has(string name);
        ObjectId GetAt(string name);
    }

    public interface IDbLayerTable : ICadDbObject
    {
        ObjectId[] GetTableRecords(bool skipErased);
    }

    public interface IDbLayerTableRecord : ICadDbObject
    {
        string Name { get; }
    }

    public interface IDbLineTypeTable : ICadDbObject;

    public interface IDbTextStyleTable : ICadDbObject;
}

namespace Galmeria.CadInterop.Objects.Primitives
{
    public readonly record struct ObjectId(long Handle);

    public sealed record CadDatabaseId(Guid Value);

    public enum DocLockMode
    {
        None,
        AutoWrite,
        NotLocked,
        Write,
        ProtectedAutoWrite,
        Read,
        ExclusiveWrite,
        AutoReadWrite
    }

    /// <summary>
    /// A drawing document; the stand-in records its lock mode.
    /// </summary>
    public sealed class CadDocumentCookie
    {
        public DocLockMode LockMode { get; private set; } = DocLockMode.NotLocked;

        public void Lock(DocLockMode lockMode, string? commandName, bool promptIfFails) => LockMode = lockMode;

        public void Unlock() => LockMode = DocLockMode.NotLocked;
    }

    /// <summary>
    /// A drawing database: the ids of its tables and of its current text style.
    /// </summary>
    public class CadDatabaseReadonlyCookie
    {
        public CadDatabaseId Id { get; init; } = new(Guid.NewGuid());
        public ObjectId CurrentTextStyleId { get; init; }
        public ObjectId BlockTableId { get; init; }
        public ObjectId NamedObjectsDictionaryId { get; init; }
        public ObjectId LineTypeTableId { get; init; }
        public ObjectId LayerTableId { get; init; }
        public ObjectId TextStyleTableId { get; init; }

        public ObjectId GetCurrentTextStyleId() => CurrentTextStyleId;
        public ObjectId GetDbBlockTableId() => BlockTableId;
        public ObjectId GetNamedObjectsDictionaryId() => NamedObjectsDictionaryId;
        public ObjectId GetLineTypeTableId() => LineTypeTableId;
        public ObjectId GetLayerTableId() => LayerTableId;
        public ObjectId GetTextStyleTableId() => TextStyleTableId;
    }

    public sealed class CadDatabaseCookie : CadDatabaseReadonlyCookie;

    public sealed record SubentityPaths(int Count)
    {
        public bool IsEmpty => Count == 0;
    }

    public sealed record SelectionItem(ObjectId Id, SubentityPaths SubentityPaths);

    public sealed record SelectedObjectIdsCollection(IReadOnlyList<ObjectId> Ids);

    public sealed record SelectionSet(IReadOnlyList<SelectionItem> Items)
    {
        public SelectedObjectIdsCollection Ids => new(Items.Select(i => i.Id).ToList());
    }

    /// <summary>
    /// Stands in for the CAD editor's selection. The caller plays the CAD user: it sets the pre-selection and
    /// queues the items that the user picks when prompted; an empty queue is a cancelled prompt.
    /// </summary>
    public sealed class SelectionSetManagerCookie
    {
        public SelectionSet PreSelection { get; set; } = new([]);

        public Queue<SelectionItem> Picks { get; } = new();

        public void GetSelectionSet(out SelectionSet selectionSet) => selectionSet = PreSelection;

        public bool SelectOneAnyLevelEntity(string prompt, out SelectionItem selectionItem) =>
            Picks.TryDequeue(out selectionItem!);

        public bool SelectOneTopLevelEntity(string prompt, out ObjectId objectId)
        {
            var picked = Picks.TryDequeue(out var item);
            objectId = item?.Id ?? default;
            return picked;
        }

        public bool SelectManyAnyLevelEntities(string prompt, bool allowDuplicates, out SelectionSet selectionSet)
        {
            selectionSet = new SelectionSet(Picks.ToList());
            Picks.Clear();
            return selectionSet.Items.Count > 0;
        }

        public bool SelectManyTopLevelEntities(string prompt, bool allowDuplicates,
            out SelectedObjectIdsCollection objectIds)
        {
            var picked = SelectManyAnyLevelEntities(prompt, allowDuplicates, out var selectionSet);
            objectIds = selectionSet.Ids;
            return picked;
        }
    }

    public readonly record struct CadPoint3D(double X, double Y, double Z);

    public readonly struct CadMatrix3D;

    public readonly struct GsMarker;

    public interface IGiViewportDraw;

    public sealed class DbIdMappingCookie;

    public sealed class ViewProps;
}

namespace Galmeria.CadInterop.Objects.CustomObjects
{
    public abstract class CadDbObjectBase;

    public abstract class CadDbEntityBase;

    public sealed class CadDbObjectInheritorRegister;
}
