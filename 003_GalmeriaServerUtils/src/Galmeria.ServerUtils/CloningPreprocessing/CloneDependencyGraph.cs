using Galmeria.CommonValueObjects.ValueObjects;
using Galmeria.ModelsRepository.Objects;
using Galmeria.ServerUtils.Cloning;
using Prisarix.Collections.WriteProtected.Constant.Dictionary;
using Prisarix.Collections.WriteProtected.Constant.List;

namespace Galmeria.ServerUtils.CloningPreprocessing;

/// <summary>
/// Представляет граф зависимостей для объектов, доступных для клонирования.
/// </summary>
/// <remarks>
/// Граф содержит все вершины (объекты), которые могут быть клонированы + все вершины, от которых зависят эти объекты.
/// Пример. В графе находится мебельный объект с привязкой к стене. В графе будут вершины: и объект, и стена.
/// </remarks>
internal sealed partial class CloneDependencyGraph : ICloneableObjectChecker
{
    /// <summary>
    /// Keyed by source object, so each object is a single vertex that holds its transformation and
    /// its dependencies.
    /// </summary>
    private readonly ConstantDictionary<IReadOnlyRepositoryObject, CloneableObjectContext> _cloneableRepositoryObject;
    /// <summary>
    /// Instance values are not vertices. Each keeps the object it depends on, in the order the
    /// sources were expanded.
    /// </summary>
    private readonly ConstantList<InstanceValuesToCloneWithDependency> _instanceValuesWithDependencies;

    internal CloneDependencyGraph(
        ConstantDictionary<IReadOnlyRepositoryObject, CloneableObjectContext> cloneableRepositoryObject,
        ConstantList<InstanceValuesToCloneWithDependency> instanceValuesWithDependencies)
    {
        // IsValid is false for a default struct, which would leave the graph without storage.
        Guard.ThrowIf.Argument.IsStructNotInitialized(
            cloneableRepositoryObject.IsValid,
            nameof(cloneableRepositoryObject));
        Guard.ThrowIf.Argument.IsStructNotInitialized(
            instanceValuesWithDependencies.IsValid,
            nameof(instanceValuesWithDependencies));

        _cloneableRepositoryObject = cloneableRepositoryObject;
        _instanceValuesWithDependencies = instanceValuesWithDependencies;
    }
}
