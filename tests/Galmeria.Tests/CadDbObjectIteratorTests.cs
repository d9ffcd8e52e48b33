using Galmeria.CadInterop.Objects;
using Galmeria.CadInterop.Objects.Primitives;
using Galmeria.CadInterop.Services;
using Galmeria.CadPlatform.CadInteropServicesExtensions;

namespace Galmeria.Tests;

public sealed class CadDbObjectIteratorTests
{
    [Fact]
    public void ForeachOpensEachEntityOfTheRecordAndThrowsOnOneThatCannotBeOpened()
    {
        var openService = new OpenCadObjectService();
        var entities = new[] { new Entity(), new Entity() };
        var record = new BlockTableRecord(entities.Select(openService.Add).ToList());

        var opened = new List<ICadDbEntity?>();
        foreach (var entity in openService.OpenEntitiesOrThrow(record, OpenMode.ForRead))
        {
            opened.Add(entity);
        }

        Assert.Equal(entities, opened);
        Assert.Throws<InvalidOperationException>(() =>
        {
            foreach (var _ in openService.OpenEntitiesOrThrow(new BlockTableRecord([new ObjectId(99)]), OpenMode.ForRead))
            {
            }
        });
    }

    private sealed class Entity : ICadDbEntity
    {
        public void Close()
        {
        }
    }

    private sealed class BlockTableRecord(IReadOnlyList<ObjectId> ids) : IDbBlockTableRecord
    {
        public IEnumerable<ObjectId> NewIterator() => ids;

        public void Close()
        {
        }
    }
}
