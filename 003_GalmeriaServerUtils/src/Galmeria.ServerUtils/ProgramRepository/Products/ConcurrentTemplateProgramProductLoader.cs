using Prisarix.Collections.WriteProtected.Constant.List;

using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.Products;
using Galmeria.ModelsRepository.Views;

using Galmeria.ServerUtils.ImportToProject;

namespace Galmeria.ServerUtils.ProgramRepository.Products;

/// <summary>
/// Класс поставщика данных для репозитория <see cref="ProductsDataType.BuildingComponent"/>
/// </summary>
[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
internal sealed class ConcurrentTemplateProgramProductLoader : ConcurrentProgramProductLoaderBase
{
    #region ctor
    /// <summary>
    /// Конструктор класса <see cref="ConcurrentTemplateProgramProductLoader" />
    /// </summary>
    /// <param name="importHelper">Класс обработки запросов перезагрузки изделия в проекте</param>
    /// <param name="templateProductDataProvider">Репозиторий скриптов пользователя</param>
    public ConcurrentTemplateProgramProductLoader(IConcurrentImportToProjectRepositoryHelper importHelper, IConcurrentReadWriteTemplateProductDataProvider templateProductDataProvider)
                                                                                                                                                                                    : base(importHelper, templateProductDataProvider)
    {
        // The base constructor has already run with these arguments by the time these checks
        // execute. A null argument therefore reaches the base before it is rejected here.
        Guard.ThrowIf.Argument.IsNull(templateProductDataProvider);

        // Both dependencies were already handed to the base constructor, and this class stores
        // neither of them.
        Guard.ThrowIf.Argument.IsNull(importHelper);
    }
    #endregion

    /// <inheritdoc/>
    public override string RepositoryName => "TemplateComponents";
}
