/*
 * Holds one moved object's id, the ids it depends on and its extra move parameters, in the form
 * that MovedObjectDependencyProvider collects and orders.
 */
using Galmeria.ModelsRepository.DataProvider;
using Prisarix.Collections.WriteProtected.Constant.List;

namespace Galmeria.ServerUtils.Moving.DependencyProviders;

/// <summary>
/// Объект (экземпляр, семейство) с его зависимостями для перемещения
/// </summary>
public sealed class MovedObjectWithDependencies
{
    /// <summary>
    /// Id перемещаемого объекта
    /// </summary>
    public ProductInstanceOrFamilyId Id { get; }

    /// <summary>
    /// Зависимости перемещаемого объекта
    /// </summary>
    public ConstantList<ProductInstanceOrFamilyId> Dependencies { get; }

    /// <summary>
    /// Дополнительные параметры для перемещения объекта
    /// </summary>
    public MovedObjectAdditionalParameters AdditionalParameters { get; }

    /// <constructor />
    public MovedObjectWithDependencies(ProductInstanceOrFamilyId id, ConstantList<ProductInstanceOrFamilyId> dependencies,
        MovedObjectAdditionalParameters additionalParameters)
    {
        // All three values are checked before any is stored. The IsValid checks reject
        // default-initialized structs, which a null check cannot catch.
        Guard.ThrowIf.Argument.IsNull(additionalParameters, nameof(additionalParameters));
        Guard.ThrowIf.Argument.IsStructNotInitialized(dependencies.IsValid, nameof(dependencies));
        Guard.ThrowIf.Argument.IsStructNotInitialized(id.IsValid, nameof(id));

        Id = id;
        Dependencies = dependencies;
        AdditionalParameters = additionalParameters;
    }

    /// <constructor />
    public MovedObjectWithDependencies(ProductInstanceOrFamilyId id)
    {
        Guard.ThrowIf.Argument.IsStructNotInitialized(id.IsValid, nameof(id));

        Id = id;
        // The id-only form describes an object that waits on nothing: an empty dependency list and
        // MovedObjectAdditionalParameters.Empty, so ordering gives it a zero counter from the
        // start.
        Dependencies = ConstantList<ProductInstanceOrFamilyId>.Empty;
        AdditionalParameters = MovedObjectAdditionalParameters.Empty;
    }
}
