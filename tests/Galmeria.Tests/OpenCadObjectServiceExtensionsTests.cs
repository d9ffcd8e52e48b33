/*
 * Tests two extension methods of OpenCadObjectService against the in-memory stub service and small
 * test doubles for a block table, its records and entities. OpenEntitiesOrThrow opens every entity
 * id that a block table record iterates. OpenModelSpaceOrThrow is expected to open the model space
 * record even when another space is current.
 */
using Galmeria.CadInterop.Objects;
using Galmeria.CadInterop.Objects.Primitives;
using Galmeria.CadInterop.Services;
using Galmeria.CadPlatform.CadInteropServicesExtensions;

namespace Galmeria.Tests;

public sealed class OpenCadObjectServiceExtensionsTests
{
    [Fact]
    public void ForeachOpensEachEntityOfTheRecordAndThrowsOnOneThatCannotBeOpened()
    {
        var openService = new OpenCadObjectService();
        var entities = new[] { new Entity(), new Entity() };
        // The stub's Add numbers ids from 1 as it stores objects, so the record lists ids 1 and 2
        // in the order of entities.
        var record = new BlockTableRecord(entities.Select(openService.Add).ToList());

        var opened = new List<ICadDbEntity?>();
        foreach (var entity in openService.OpenEntitiesOrThrow(record, OpenMode.ForRead))
        {
            opened.Add(entity);
        }

        // The same objects in the same order: each id was opened to the entity stored under it.
        Assert.Equal(entities, opened);
        Assert.Throws<InvalidOperationException>(() =>
        {
            // Id 99 was never added, so TryOpen fails for it and InvalidOperationException is
            // expected; the loop enumerates the result in case the opening is deferred until
            // enumeration.
            foreach (var _ in openService.OpenEntitiesOrThrow(new BlockTableRecord([new ObjectId(99)]), OpenMode.ForRead))
            {
            }
        });
    }

    [Fact]
    public void ModelSpaceIsOpenedWhileAPaperSpaceLayoutIsTheCurrentSpace()
    {
        var openService = new OpenCadObjectService();
        var modelSpace = new BlockTableRecord([]);
        var records = new Dictionary<string, ObjectId>
        {
            ["*Model_Space"] = openService.Add(modelSpace),
            ["*Paper_Space"] = openService.Add(new BlockTableRecord([]))
        };

        // SpaceRecordId answers with paper space here, so the extension must not simply open the
        // current space; the result is disposable and exposes the opened object.
        using var opened = openService.OpenModelSpaceOrThrow(new BlockTable(records, "*Paper_Space"), OpenMode.ForRead);

        Assert.Same(modelSpace, opened.Object);
    }

    /// <summary>
    /// Records are looked up by name, and a missing name throws KeyNotFoundException from the
    /// dictionary.
    /// </summary>
    private sealed class BlockTable(IReadOnlyDictionary<string, ObjectId> records, string currentSpace) : IDbBlockTable
    {
        public ObjectId SpaceRecordId() => records[currentSpace];

        public ObjectId[] GetTableRecords(bool skipErased) => records.Values.ToArray();

        public bool Has(string name) => records.ContainsKey(name);

        public ObjectId GetAt(string name, bool openErased) => records[name];

        public void Close()
        {
        }
    }

    private sealed class Entity : ICadDbEntity
    {
        public void Close()
        {
        }
    }

    private sealed class BlockTableRecord(IReadOnlyList<ObjectId> ids) : IDbBlockTableRecord
    {
        /// <summary>
        /// Hands back the given ids as they are, in their order.
        /// </summary>
        public IEnumerable<ObjectId> NewIterator() => ids;

        public void Close()
        {
        }
    }
}
