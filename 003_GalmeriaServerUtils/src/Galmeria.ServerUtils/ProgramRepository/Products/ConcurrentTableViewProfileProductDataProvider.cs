using Prisarix.Collections.WriteProtected.Constant.List;

using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.BasicData.TableView;
using Galmeria.ModelsRepository.Products;
using Galmeria.ModelsRepository.Utils;

namespace Galmeria.ServerUtils.ProgramRepository.Products;

/// <summary>
/// Класс поставщика инверсионных описаний <see cref="ProgramProduct.SystemDescription"/> изделий с профилями таблицы спецификации <see cref="ITableViewProfile"/>
/// </summary>
[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
internal sealed class ConcurrentTableViewProfileProductDataProvider : ConcurrentSpecificStandardProductDataProvider<ITableViewProfile>;
