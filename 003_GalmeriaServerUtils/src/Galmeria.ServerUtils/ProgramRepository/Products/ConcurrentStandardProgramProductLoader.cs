using System.ComponentModel;

using Galmeria.ModelsRepository.Products;

using Galmeria.ServerUtils.ImportToProject;

namespace Galmeria.ServerUtils.ProgramRepository.Products;

/// <summary>
/// Класс поставщика данных для репозитория стандартных изделий
/// </summary>
[Localizable(false)]
[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
internal sealed class ConcurrentStandardProgramProductLoader : ConcurrentProgramProductLoaderBase
{
    #region ctor
    /// <summary>
    /// Конструктор класса <see cref="ConcurrentStandardProgramProductLoader" />
    /// </summary>
    /// <param name="importHelper">Класс обработки запросов перезагрузки изделия в проекте</param>
    /// <param name="standardProductsRepositoryDataProvider">Общий репозиторий для получения вложенной информации об изделиях</param>
    public ConcurrentStandardProgramProductLoader(IConcurrentImportToProjectRepositoryHelper importHelper,
                                                  IConcurrentReadWriteStandardProductDataProvider standardProductsRepositoryDataProvider) : base(importHelper, standardProductsRepositoryDataProvider)
    {
        // The base constructor has already received this provider and importHelper before this
        // body runs, so these checks reject a null only after base construction; both must be
        // non-null for the loader to be created.
        Guard.ThrowIf.Argument.IsNull(standardProductsRepositoryDataProvider);

        Guard.ThrowIf.Argument.IsNull(importHelper);
    }
    #endregion

    /// <inheritdoc/>
    public override string RepositoryName => "StandardComponents";
}
