using Galmeria.Collaboration.VCS;

namespace Galmeria.Collaboration.Server.Shared;

/// <summary>
/// Ветки и коммиты, отправленные на сервер, и версия схемы определений типов репозитория, из которого они пришли.
/// </summary>
public sealed record ServerRepository(int SchemaVersion, IReadOnlyList<VcsBranch> Branches, IReadOnlyList<VcsCommit> Commits);

/// <summary>
/// Сервер совместной работы.
/// </summary>
public interface IConcurrentCollaborationServer
{
    /// <exception cref="ServerApiException">Сервер недоступен.</exception>
    /// <exception cref="Galmeria.ModelsRepository.DataProvider.Exceptions.IncompatibleTypeDefinitionSchemaException">
    /// Коммиты на сервере записаны схемой новее <paramref name="supportedSchemaVersion"/>.</exception>
    ServerRepository Pull(ServerConfiguration configuration, int supportedSchemaVersion,
        CancellationToken cancellationToken);

    /// <exception cref="ServerApiException">Сервер недоступен.</exception>
    /// <exception cref="BranchNameException">Имя отправляемой ветки занято на сервере другой веткой.</exception>
    void Push(ServerConfiguration configuration, int schemaVersion, IReadOnlyList<VcsBranch> branches,
        IReadOnlyList<VcsCommit> commits, CancellationToken cancellationToken);
}
