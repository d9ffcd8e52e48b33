using Galmeria.ModelsRepository.Products;

using Galmeria.ServerUtils.ImportToProject;

namespace Galmeria.ServerUtils.ProgramRepository.Products;

/// <summary>
/// Класс поставщика данных для репозитория <see cref="ProductsDataType.TableViewProfile"/>
/// </summary>
[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
internal sealed class ConcurrentTableViewProfilesProductLoader : ConcurrentProgramProductLoaderBase
{
    #region ctor
    /// <summary>
    /// Конструктор класса <see cref="ConcurrentTableViewProfilesProductLoader" />
    /// </summary>
    /// <param name="importHelper">Класс обработки запросов перезагрузки изделия в проекте</param>
    /// <param name="templateProductDataProvider">Репозиторий скриптов пользователя</param>
    public ConcurrentTableViewProfilesProductLoader(IConcurrentImportToProjectRepositoryHelper importHelper, IConcurrentReadWriteStandardProductDataProvider templateProductDataProvider) : base(importHelper, templateProductDataProvider)
    {
        // This runs after the base constructor has received both arguments. The provider is
        // checked before importHelper, so if both are null, the provider is the one reported.
        Guard.ThrowIf.Argument.IsNull(templateProductDataProvider);
        Guard.ThrowIf.Argument.IsNull(importHelper);
    }
    #endregion

    /// <inheritdoc/>
    public override string RepositoryName => "TableViewProfiles";
}
