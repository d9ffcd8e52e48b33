using Prisarix.Collections.WriteProtected.Constant.Dictionary;
using Prisarix.Collections.WriteProtected.Constant.List;

using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.Utils;
using Galmeria.Utils;

namespace Galmeria.ServerUtils.ProgramRepository.Products;

/// <summary>
/// Класс поставщика данных для общего репозитория стандартных изделий
/// </summary>
[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
internal sealed partial class ConcurrentStandardProductsRepositoryDataProvider : IConcurrentStandardProductsRepositoryDataProvider
{
    private readonly ConstantDictionary<Type, IConcurrentSpecificStandardProductDataProvider> _specificStandardComponentsDataProviders;
    /// <summary>
    /// This stays null until the first GetProducts call. The struct is wrapped in a class so the
    /// field can be exchanged as a single reference.
    /// </summary>
    private Reference<ConstantList<IProgramProductData>>? _allProducts;
    private Reference<ConstantDictionary<Type, ConstantList<IProgramProductData>>>? _allProductsByFamilies;

    #region ctor
    /// <summary>
    /// Конструктор класса <see cref="ConcurrentStandardProductsRepositoryDataProvider"/>
    /// </summary>
    /// <param name="specificStandardComponentsDataProviders">Частные поставщики данных</param>
    public ConcurrentStandardProductsRepositoryDataProvider(IReadOnlyList<IConcurrentSpecificStandardProductDataProvider> specificStandardComponentsDataProviders)
    {
        Guard.ThrowIf.Argument.IsNull(specificStandardComponentsDataProviders);

        // Providers are keyed by the family type they serve, one entry per type.
        _specificStandardComponentsDataProviders = specificStandardComponentsDataProviders.ToConstantDictionary(provider => provider.FamilyFacadeType);
    }
    #endregion ctor

    #region IConcurrentReadOnlyStandardProductsRepositoryDataProvider, IConcurrentReadOnlyStandardProductDataProvider, IConcurrentReadOnlyProgramProductProvider
    /// <summary>
    /// Метод возвращает данные стандартных изделий
    /// </summary>
    /// <returns>Метод возвращает коллекцию данных публикации стандартных ресурсов</returns>
    public ConstantList<IProgramProductData> GetProducts() => SpinInterlocked.CompareExchange(ref _allProducts, static (value, ctx) =>
    {
        // Once a value is stored, it is returned on every later call. Products added to the
        // specific providers after that are not reflected here.
        Reference<ConstantList<IProgramProductData>> result = value ?? ctx.BuildProducts();
        return (result, result);
    }, this).Value;

    /// <summary>
    /// Метод возвращает данные стандартных изделий по производным классам
    /// </summary>
    /// <returns>Метод возвращает коллекцию данных публикации стандартных ресурсов</returns>
    public ConstantDictionary<Type, ConstantList<IProgramProductData>> GetProductsByFamilies() => SpinInterlocked.CompareExchange(ref _allProductsByFamilies, static (value, ctx) =>
    {
        // The same build-once rule as GetProducts applies, with a separate cache, so the two
        // results can come from different moments.
        Reference<ConstantDictionary<Type, ConstantList<IProgramProductData>>> result = value ?? ctx.BuildProductsByFamilies();
        return (result, result);
    }, this).Value;

    /// <summary>
    /// Метод создает ссылку и заполняет кеш сборки по производным классами
    /// </summary>
    private Reference<ConstantDictionary<Type, ConstantList<IProgramProductData>>> BuildProductsByFamilies()
    {
        // Each value is that provider's snapshot at build time, keyed by its family type.
        return _specificStandardComponentsDataProviders.ToConstantDictionary(p => p.Key, p => p.Value.GetProducts());
    }

    /// <summary>
    /// A reference wrapper is used so a struct value can be cached and swapped atomically as one
    /// reference. The implicit conversion lets the build methods return the raw struct.
    /// </summary>
    private sealed class Reference<T> where T : struct
    {
        public readonly T Value;
        private Reference(T value) => Value = value;

        /// <summary>
        /// Неявное преобразование значения в ссылку
        /// </summary>
        /// <param name="value">Значение</param>
        public static implicit operator Reference<T>(in T value) => new Reference<T>(value);
    }
    #endregion
}
