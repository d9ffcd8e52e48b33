using Prisarix.Collections.WriteProtected.Constant.List;
using Prisarix.Extensions;

using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.Products;
using Galmeria.ModelsRepository.Utils;

namespace Galmeria.ServerUtils.ProgramRepository.Products;

/// <summary>
/// Класс методов расширения для интерфейса <see cref="IProduct"/>
/// </summary>
internal static class ProductExtensions
{
    /// <summary>
    /// Метод формирует представления программных данных
    /// </summary>
    /// <param name="product">Объект для источник данных</param>
    /// <returns>Коллекция представлений программных данных</returns>
    internal static ConstantList<IProgramViewData> GetProgramViewDatas(this IReadOnlyProduct product)
    {
        Guard.ThrowIf.Argument.IsNull(product);

        var viewData = product.ModelViewsRead.SelectNotNull(view =>
        {
            // A view is included only if it has both facades; a view missing either one is
            // skipped.
            if (view.TryGetPredefinedFacade(out ISpaceDwgViewParameters? viewParameters) && view.TryGetPredefinedFacade(out IViewName? name))
            {
                return new ProgramViewData(view.Id, name.ViewName, viewParameters.ShowProjection);
            }

            return null;
        });

        // The order follows ModelViewsRead. The list is empty when no view qualifies.
        return ConstantList.CreateBuilder<IProgramViewData>(viewData).MoveToConstant();
    }
}
