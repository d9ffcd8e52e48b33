using Prisarix.Collections.WriteProtected.Constant.List;

using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Galmeria.ModelsRepository.Products;
using Galmeria.ModelsRepository.Utils;

namespace Galmeria.ServerUtils.ProgramRepository.Products;

/// <summary>
/// Класс поставщика <see cref="SRC.ProgramProduct{T}"/> прямых потомков <see cref="IConcurrentProgramProductProvider"/>
/// </summary>
/// <typeparam name="T">тип семейства, производного от <see cref="IPredefinedFamilyFacade"/></typeparam>
internal abstract class ConcurrentSpecificStandardProductDataProvider<T> : IConcurrentSpecificStandardProductDataProvider where T : class, IPredefinedFamilyFacade
{
    #region IConcurrentSpecificStandardProduct
    /// <summary>
    /// The repository provider uses this as the dictionary key, so each family type T should have
    /// only one provider.
    /// </summary>
    public Type FamilyFacadeType => typeof(T);

    public bool AddIfContainsFamily(IReadOnlyProduct product)
    {
        Guard.ThrowIf.Argument.IsNull(product);

        // Products without a family of type T are ignored, and nothing is stored.
        if (product.ContainsPredefinedFamilies<T>())
        {
            // The data is built outside the lock, so the lock covers only the list mutation.
            ProgramProductData productData = new ProgramProductData(product.Id, product.GetProductName(), product.GetProgramViewDatas());

            lock (_syncRoot)
            {
                // There is no duplicate check; adding the same product twice stores it twice.
                _products.Add(productData);
            }

            return true;
        }

        return false;
    }

    #endregion

    private readonly ListWithCachedConstantState<IProgramProductData> _products = [];
    private readonly object _syncRoot = new();

    /// <summary>
    /// Конструктор класса <see cref="ConcurrentSpecificStandardProductDataProvider{T}"/>
    /// </summary>
    protected ConcurrentSpecificStandardProductDataProvider() { }

    #region IConcurrentReadOnlyProgramProduct
    /// <summary>
    /// Метод возвращает список рабочих описаний изделий
    /// </summary>
    /// <returns></returns>
    public ConstantList<IProgramProductData> GetProducts()
    {
        lock (_syncRoot)
        {
            // The snapshot is taken under the same lock as Add, so it never sees a half-finished
            // addition.
            return _products.ToConstant();
        }
    }
    #endregion
}

#region ProgramProduct providers
/// <summary>
/// Класс поставщика инверсионных описаний <see cref="ProgramProduct.SystemDescription"/> изделий с системами <see cref="ISystem"/>
/// </summary>
[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
internal sealed class ConcurrentSystemStandardProductDataProvider : ConcurrentSpecificStandardProductDataProvider<ISystem>;
#endregion ProgramProduct providers
