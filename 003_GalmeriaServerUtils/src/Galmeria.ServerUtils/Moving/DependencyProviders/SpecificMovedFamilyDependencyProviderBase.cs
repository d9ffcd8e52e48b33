/*
 * Base class for per-family-type dependency providers. FamilyType reports T, and the public
 * GetMovedFamilyDependencies checks its arguments, converts the family to T and passes it to the
 * protected overload that subclasses implement.
 */
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.Families;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Prisarix.Collections.WriteProtected.Constant.List;

namespace Galmeria.ServerUtils.Moving.DependencyProviders;

/// <summary>
/// Базовый класс для провайдеров зависимостей для различных типов семейств
/// </summary>
internal abstract class SpecificMovedFamilyDependencyProviderBase<T> :
    ISpecificMovedFamilyDependencyProvider
    where T : class, IPredefinedFamilyFacade
{
    #region ISpecificMovedFamilyDependencyProvider

    /// <inheritdoc />
    public Type FamilyType => typeof(T);

    /// <inheritdoc />
    public MovedObjectWithDependencies
        GetMovedFamilyDependencies(IReadOnlyPredefinedFamily family, ConstantList<ProductInstanceOrFamilyId> movedObjects,
            IRepositoryReadAccess connection)
    {
        Guard.ThrowIf.Argument.IsNull(connection, nameof(connection));
        Guard.ThrowIf.Argument.IsStructNotInitialized(movedObjects.IsValid, nameof(movedObjects));
        // All three arguments are checked before the conversion, so subclass overloads can rely on
        // a valid list and a non-null connection.
        Guard.ThrowIf.Argument.IsNull(family, nameof(family));

        // Converting with As<T> ties the overload's input to the same T that FamilyType returns.
        return GetMovedFamilyDependencies(family.As<T>(), movedObjects, connection);
    }

    #endregion

    /// <summary>
    /// Получение зависимостей для перемещаемого семейства
    /// </summary>
    protected abstract MovedObjectWithDependencies GetMovedFamilyDependencies(T facade,
        ConstantList<ProductInstanceOrFamilyId> movedObjects, IRepositoryReadAccess connection);
}
