using Galmeria.Collaboration.VCS;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider.TransactionDescriptions;

namespace Galmeria.ModelsRepository;

/// <summary>
/// Репозиторий моделей открытого проекта.
/// </summary>
public interface IConcurrentRepository
{
    /// <summary>
    /// Выполняет <paramref name="action"/> в транзакции записи; исключение действия откатывает транзакцию и
    /// выходит к вызывающему.
    /// </summary>
    bool TryExecuteVCSWriteTransaction(Action<IVcsWriteConnection> action, TransactionDescription description);

    /// <summary>
    /// Изменяет объекты репозитория; изменения остаются незафиксированными до коммита.
    /// </summary>
    bool TryExecuteWriteTransaction(Action<RepositoryWriteAccess> action);

    VcsHistory ReadVcsHistory();
}
