/*
 * Orders moved objects so that each object comes after the objects it depends on. Every moved id
 * first becomes a MovedObjectWithDependencies. Family ids get their dependencies from the injected
 * IMovedFamilyDependencyProvider, which also receives the whole moved list and the connection. The
 * collected items are then sorted by counting each item's unplaced dependencies and releasing an
 * item when its count reaches zero. If any item is never released, the method throws.
 */
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Prisarix.Collections.WriteProtected.Constant.List;
using Prisarix.Extensions;

namespace Galmeria.ServerUtils.Moving.DependencyProviders;

[InstancePerRequest(typeof(IProjectLifetimeTag))]
internal sealed class MovedObjectDependencyProvider : IMovedObjectDependencyProvider
{
    private readonly IMovedFamilyDependencyProvider _movedFamilyDependencyProvider;

    public MovedObjectDependencyProvider(IMovedFamilyDependencyProvider movedFamilyDependencyProvider)
    {
        Guard.ThrowIf.Argument.IsNull(movedFamilyDependencyProvider, nameof(movedFamilyDependencyProvider));

        _movedFamilyDependencyProvider = movedFamilyDependencyProvider;
    }

    public ConstantList<MovedObjectWithDependencies> GetOrderedMovedObjectsWithDependencies(
        ConstantList<ProductInstanceOrFamilyId> movedObjects, IRepositoryReadAccess connection)
    {
        Guard.ThrowIf.Argument.IsNull(connection, nameof(connection));
        Guard.ThrowIf.Argument.IsStructNotInitialized(movedObjects.IsValid, nameof(movedObjects));

        var movedFamiliesWithDependencies = new List<MovedObjectWithDependencies>(movedObjects.Count);
        foreach (var movedObject in movedObjects)
        {
            // Apply takes one callback per kind of id. The first callback wraps the id with no
            // dependencies; the second handles a family id.
            movedObject.Apply(_ => movedFamiliesWithDependencies.Add(new MovedObjectWithDependencies(movedObject)),
                familyId =>
                {
                    // A family id that the connection cannot resolve to a predefined family is
                    // dropped, so the result can be shorter than movedObjects.
                    if (!connection.TryGetPredefinedFamily(familyId, out var family))
                    {
                        return;
                    }

                    movedFamiliesWithDependencies.Add(
                        _movedFamilyDependencyProvider.GetMovedFamilyDependencies(family, movedObjects, connection));
                });
        }

        return OrderObjectsWithDependencies(movedFamiliesWithDependencies);
    }

    private ConstantList<MovedObjectWithDependencies> OrderObjectsWithDependencies(
        List<MovedObjectWithDependencies> objectsWithDependencies)
    {
        var objectsMap = objectsWithDependencies.ToDictionary(o => o.Id);
        // counters holds, for each object, how many of its dependencies are still unplaced.
        // mapIdToDependentIds maps an id to the objects that list it as a dependency.
        var counters = new Dictionary<ProductInstanceOrFamilyId, int>(objectsWithDependencies.Count);
        var mapIdToDependentIds = new Dictionary<ProductInstanceOrFamilyId, List<ProductInstanceOrFamilyId>>(
            objectsWithDependencies.Count);
        foreach (var objectWithDependencies in objectsWithDependencies)
        {
            // TryAdd gives objects without dependencies a zero entry, so the seeding loop below
            // finds a counter for every object.
            counters.TryAdd(objectWithDependencies.Id, 0);
            foreach (var idOfRelatedObject in objectWithDependencies.Dependencies)
            {
                mapIdToDependentIds.GetOrAdd(
                        idOfRelatedObject,
                        () => new List<ProductInstanceOrFamilyId>())
                    .Add(objectWithDependencies.Id);
                // A dependency listed twice is counted twice and also recorded twice as a
                // dependant, so the two later decrements still balance.
                var counter = counters.GetOrAdd(objectWithDependencies.Id, 0);
                counters[objectWithDependencies.Id] = counter + 1;
            }
        }

        // Seeding in input order keeps independent objects in their original order. Example: A has
        // no dependencies, B depends on A, and C depends on A and B. The counters start at A0, B1,
        // C2. Dequeuing A drops B to 0 and C to 1; dequeuing B drops C to 0. The result is A, B,
        // C.
        var workQueue = new Queue<ProductInstanceOrFamilyId>();
        foreach (var objectWithDependencies in objectsWithDependencies)
        {
            if (counters[objectWithDependencies.Id] == 0)
            {
                workQueue.Enqueue(objectWithDependencies.Id);
            }
        }

        var result = ConstantList.CreateBuilder<MovedObjectWithDependencies>(objectsWithDependencies.Count);
        while (workQueue.TryDequeue(out var id))
        {
            result.Add(objectsMap[id]);
            if (mapIdToDependentIds.TryGetValue(id, out var dependantIds))
            {
                foreach (var dependantId in dependantIds)
                {
                    counters[dependantId]--;
                    if (counters[dependantId] == 0)
                    {
                        workQueue.Enqueue(dependantId);
                    }
                }
            }
        }

        // Fewer placed objects than collected ones means some counter never reached zero. This
        // happens with a cycle, such as A depending on B and B on A, or with a dependency id that
        // is not among the collected objects.
        if (result.Count != objectsWithDependencies.Count)
        {
            throw new ArgumentException("Cyclic dependencies found");
        }

        return result.MoveToConstant();
    }
}
