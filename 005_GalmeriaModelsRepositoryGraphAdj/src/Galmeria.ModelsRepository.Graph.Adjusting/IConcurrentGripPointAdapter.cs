using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Prisarix.Common.ValueObjects.Common;

namespace Galmeria.ModelsRepository.Graph.Adjusting;

/// <summary>
/// Представляет класс, отвечающий за перемещение фигурной точки в конкурирующих транзакциях
/// </summary>
public interface IConcurrentGripPointAdapter
{
    /// <summary>
    /// Reports only a bool; the grip is chosen by gripNumber within the family groupId.
    /// </summary>
    bool TryMoveGripPoint(RepositoryWriteAccess writeAccess, FamilyId groupId, int gripNumber, SpaceVector shift);
}
