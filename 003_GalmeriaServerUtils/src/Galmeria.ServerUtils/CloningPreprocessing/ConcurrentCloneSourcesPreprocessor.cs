/*
 * Prepares a clone of several objects in three ordered steps. It first grows the requested sources
 * into a dependency graph, asking per-data-type providers for extra sources and instance values.
 * It then validates every graph node so that dependencies are checked before the objects that
 * depend on them. Finally it collects what may be cloned. Providers and validators are indexed by
 * their source data type id when the instance is built.
 */
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.EventBroker;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.Families;
using Galmeria.ModelsRepository.Objects;
using Galmeria.ModelsRepository.Products;
using Galmeria.ServerUtils.Cloning;
using Galmeria.ServerUtils.CloningPreprocessing.AdditionalSources;
using Galmeria.ServerUtils.CloningPreprocessing.Events;
using Galmeria.ServerUtils.CloningPreprocessing.SourcesValidation;
using Prisarix.Collections.WriteProtected.Constant.Dictionary;
using Prisarix.Collections.WriteProtected.Constant.List;

namespace Galmeria.ServerUtils.CloningPreprocessing;

/// <summary>
/// Обрабатывает проверки, выполняемые перед копированием.
/// </summary>
[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
internal sealed partial class ConcurrentCloneSourcesPreprocessor : IConcurrentCloneSourcesPreprocessor
{
    /// <summary>
    /// Has one provider per source data type id, filled from the injected sequence in the
    /// constructor.
    /// </summary>
    private readonly ConstantDictionary<DataTypeId, IConcurrentAdditionalCloneDataProvider>
        _additionalSources;

    private readonly ConstantDictionary<DataTypeId, IConcurrentCloneSourceValidator> _validators;

    private readonly IConcurrentEventPublisher _eventPublisher;

    public ConcurrentCloneSourcesPreprocessor(
        IEnumerable<IConcurrentAdditionalCloneDataProvider> additionalSourcesProviders,
        IEnumerable<IConcurrentCloneSourceValidator> validators,
        IConcurrentEventPublisher eventPublisher)
    {
        Guard.ThrowIf.Argument.IsNull(additionalSourcesProviders);
        Guard.ThrowIf.Argument.IsNull(validators);
        Guard.ThrowIf.Argument.IsNull(eventPublisher);

        _additionalSources =
            additionalSourcesProviders.ToConstantDictionary(p => p.SourceDataTypeId);
        _validators = validators.ToConstantDictionary(v => v.SourceDataTypeId);
        _eventPublisher = eventPublisher;
    }

    /// <inheritdoc cref="IConcurrentCloneSourcesPreprocessor.Preprocess"/>
    public ClonePreprocessingResult Preprocess(
        CloningMultipleObjectsData cloningData,
        IRepositoryReadAccess connection)
    {
        Guard.ThrowIf.Argument.IsNull(connection);

        // The graph must be complete before validation, so each object's dependencies are already
        // nodes when it is checked. Collection runs only after validation has finished without
        // throwing.
        var dependencyGraph = BuildDependencyGraph(cloningData, connection);
        ValidateInTopologicalOrder(
            dependencyGraph,
            cloningData.DestinationProduct.AsReadOnly(),
            cloningData.ViewsCloningContext,
            connection);

        var cloneableObjects = dependencyGraph.CollectCloneableObjects();
        var cloneableInstanceValues = dependencyGraph.CollectCloneableInstanceValues();

        return new ClonePreprocessingResult(cloneableObjects, cloneableInstanceValues);
    }

    /// <summary>
    /// Expands the requested sources breadth-first until no provider adds a new repository object.
    /// </summary>
    private CloneDependencyGraph BuildDependencyGraph(
        CloningMultipleObjectsData cloningData,
        IRepositoryReadAccess connection)
    {
        // The initial capacity is the number of requested sources, and the builder grows as
        // providers add more objects.
        var dependencyGraphBuilder =
            ConstantDictionary.CreateBuilder<IReadOnlyRepositoryObject, CloneableObjectContext>(
                cloningData.CloneSources.Count);
        var instanceValuesToCloneBuilder =
            ConstantList.CreateBuilder<InstanceValuesToCloneWithDependency>(0);

        // Only objects that are new to the graph are enqueued. Each repository object is therefore
        // expanded once, even when several sources reach it or references loop back.
        var cloneSources = new Queue<CloneSourceWithTransformation>(cloningData.CloneSources.Count);
        foreach (var cloneSource in cloningData.CloneSources)
        {
            // If the same object is requested twice, it keeps a single node and is not enqueued
            // again. The repeated source still has its transformation checked.
            if (dependencyGraphBuilder.TryAddCloneableObjectContext(cloneSource, out _))
            {
                cloneSources.Enqueue(cloneSource);
            }
        }

        while (cloneSources.TryDequeue(out var cloneSource))
        {
            var additionalCloneData =
                ProvideAdditionalSources(cloneSource, cloningData.ViewsCloningContext, connection);

            var (additionalCloneSources, instanceValues) = additionalCloneData;
            foreach (var additionalCloneSource in additionalCloneSources)
            {
                // context is set whether the object is new or already present, so the dependency
                // data below always lands on the single node for that object.
                if (dependencyGraphBuilder.TryAddCloneableObjectContext(
                        additionalCloneSource.Source,
                        out var context))
                {
                    cloneSources.Enqueue(additionalCloneSource.Source);
                }

                // Example: A's provider returns C, depending on A. C becomes a node, is enqueued,
                // and receives dependency A. If B's provider later returns C with no dependency, C
                // is not enqueued again, but the same context is marked independent.
                if (additionalCloneSource.CloneDependency is null)
                {
                    context.MarkAsIndependent();
                }
                else
                {
                    context.AddDependency(additionalCloneSource.CloneDependency);
                }
            }

            // Instance values are appended with their dependency as they arrive, with no
            // deduplication.
            foreach (var instanceValuesToClone in instanceValues)
            {
                instanceValuesToCloneBuilder.Add(
                    new InstanceValuesToCloneWithDependency(
                        instanceValuesToClone.InstanceValuesToClone,
                        instanceValuesToClone.CloneDependency));
            }
        }

        return new CloneDependencyGraph(
            dependencyGraphBuilder.MoveToConstant(),
            instanceValuesToCloneBuilder.MoveToConstant());
    }

    /// <summary>
    /// The visited set is shared across all start nodes, so disconnected parts of the graph are
    /// each validated, and each object is validated once.
    /// </summary>
    private void ValidateInTopologicalOrder(
        CloneDependencyGraph dependencyGraph,
        IReadOnlyProduct destinationProduct,
        ViewsCloningContext viewsCloningContext,
        IRepositoryReadAccess connection)
    {
        // visited holds objects already reached. processing holds objects whose finish marker is
        // still on the stack, which form the current depth-first path.
        var visited = new HashSet<IReadOnlyRepositoryObject>();
        var processing = new HashSet<IReadOnlyRepositoryObject>();
        var stack = new Stack<(CloneableObjectContext CloneableObject, bool Processed)>();

        foreach (var validationContext in dependencyGraph.GetCloneableObjects())
        {
            if (visited.Contains(validationContext.SourceToClone))
            {
                continue;
            }

            ValidateInTopologicalOrder(
                validationContext,
                dependencyGraph,
                stack,
                visited,
                processing,
                destinationProduct,
                viewsCloningContext,
                connection);
        }
    }

    /// <summary>
    /// Depth-first walk with an explicit stack instead of recursion, so long dependency chains do
    /// not deepen the call stack.
    /// </summary>
    private void ValidateInTopologicalOrder(
        CloneableObjectContext targetCloneableObject,
        CloneDependencyGraph dependencyGraph,
        Stack<(CloneableObjectContext CloneableObject, bool Processed)> stack,
        HashSet<IReadOnlyRepositoryObject> visited,
        HashSet<IReadOnlyRepositoryObject> processing,
        IReadOnlyProduct destinationProduct,
        ViewsCloningContext viewCloningContext,
        IRepositoryReadAccess connection)
    {
        stack.Push((targetCloneableObject, false));

        while (stack.Count > 0)
        {
            var (cloneableObject, processed) = stack.Pop();

            // A popped finish marker means that every dependency pushed above it has been handled.
            // Example: C depends on A. Pop (C, false), push (C, true), push (A, false). Pop A,
            // push (A, true). Pop (A, true) and validate A. Pop (C, true) and validate C.
            if (processed)
            {
                processing.Remove(cloneableObject.SourceToClone);
                ValidateObject(
                    cloneableObject,
                    dependencyGraph,
                    destinationProduct,
                    viewCloningContext,
                    connection);
                continue;
            }

            // An object that is still in processing is being reached again from its own
            // dependencies, so the graph contains a cycle.
            if (processing.Contains(cloneableObject.SourceToClone))
            {
                throw new InvalidOperationException($"Cyclic dependency detected: {cloneableObject}");
            }

            // HashSet.Add returns false for an object that was already reached, so a shared
            // dependency is skipped after its first visit.
            if (!visited.Add(cloneableObject.SourceToClone))
            {
                continue;
            }

            processing.Add(cloneableObject.SourceToClone);
            stack.Push((cloneableObject, true));

            foreach (var dependency in cloneableObject.Dependencies)
            {
                // Dependencies that are not nodes of the graph are skipped, so they are neither
                // ordered nor validated here.
                if (dependencyGraph.TryGetCloneableObject(dependency, out var dependentValue))
                {
                    stack.Push((dependentValue, false));
                }
            }
        }
    }
}
