/*
 * Stores program product data for every product passed to TryAdd and hands out snapshots through
 * GetProducts. One lock guards both the appends and the snapshot, so concurrent adders and readers
 * do not interleave.
 */
using Prisarix.Collections.WriteProtected.Constant.List;

using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.Products;
using Galmeria.ModelsRepository.Utils;

namespace Galmeria.ServerUtils.ProgramRepository.Products;

/// <summary>
/// Класс поставщика программных данных насыщения семейств
/// </summary>
[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
public sealed class ConcurrentTemplateProductDataProvider : IConcurrentTemplateProductDataProvider
{
    private readonly ListWithCachedConstantState<IProgramProductData> _templateData = [];
    private readonly object _syncRoot = new();

    #region IConcurrentReadWriteTemplateProductDataProvider
    public bool TryAdd(IReadOnlyProduct product)
    {
        Guard.ThrowIf.Argument.IsNull(product);

        // Built outside the lock so that only the list append is serialized.
        ProgramProductData productData = new ProgramProductData(product.Id, product.GetProductName(), product.GetProgramViewDatas());

        lock (_syncRoot)
        {
            _templateData.Add(productData);
        }

        // Always true: there is no family filter or duplicate check, so adding the same product
        // twice stores two entries.
        return true;
    }

    #endregion

    #region IConcurrentReadOnlyTemplateProductDataProvider, IConcurrentReadOnlyStandardProductDataProvider, IConcurrentReadOnlySpecificStandardProductDataProvider
    /// <summary>
    /// Метод возвращает список рабочих описаний изделий
    /// </summary>
    /// <returns>Список рабочих описаний изделий</returns>
    public ConstantList<IProgramProductData> GetProducts()
    {
        lock (_syncRoot)
        {
            // Taken under the same lock so the snapshot never observes a half-finished Add.
            return _templateData.ToConstant();
        }
    }
    #endregion
}
