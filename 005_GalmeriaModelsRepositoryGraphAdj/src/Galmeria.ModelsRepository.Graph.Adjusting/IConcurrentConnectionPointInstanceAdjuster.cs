using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Prisarix.Collections.WriteProtected.ReadOnly.List;

namespace Galmeria.ModelsRepository.Graph.Adjusting;

/// <summary>
/// Представляет класс, умеющий настраивать подключение компонентов в конкурирующих транзакциях
/// </summary>
public interface IConcurrentConnectionPointInstanceAdjuster
{
    /// <summary>
    /// The language requires victimInstanceId to be assigned on every return path, including a
    /// false result.
    /// </summary>
    bool TryAdjustConnection(RepositoryWriteAccess writeAccess, ProductInstanceId productInstanceId, ReadOnlyList<InstanceGrip> grips, out InstanceId victimInstanceId);
}
