/*
 * Keeps the project's repository state in memory and in a JSON file, and a lock lets only one
 * writer in at a time. Each write transaction builds a working copy from the current state. Only
 * when the action returns does Save write the result to a side file, move it over the real file
 * and then publish it. An exception from the action therefore leaves both the file and memory
 * unchanged. ReadVcsHistory takes no lock and sees either the old or the new snapshot.
 */
using System.Text.Json;
using Galmeria.Collaboration.Server.Shared;
using Galmeria.Collaboration.VCS;
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.Core.Container.ProjectScope;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider.TransactionDescriptions;
using Prisarix.Common.Guard;

namespace Galmeria.ModelsRepository;

/// <summary>
/// Репозиторий проекта: хранит объекты и их историю в <c>Repository/repository.json</c> папки проекта.
/// Транзакции идут по одной; состояние меняется и сохраняется, только если действие не бросило исключение.
/// </summary>
[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
internal sealed class ConcurrentRepository : IConcurrentRepository
{
    private readonly object _lock = new();
    private readonly string _path;
    private readonly IConcurrentCollaborationServer _server;
    /// <summary>
    /// Volatile so that ReadVcsHistory, which takes no lock, sees the latest state published by
    /// Save.
    /// </summary>
    private volatile RepositoryState _state;

    public ConcurrentRepository(IProjectLocation projectLocation, IConcurrentCollaborationServer server)
    {
        ThrowIf.Argument.IsNull(projectLocation).IsNull(server);
        _server = server;
        _path = Path.Combine(projectLocation.Directory, "Repository", "repository.json");
        // A missing file starts the repository from the empty state.
        _state = File.Exists(_path)
            ? JsonSerializer.Deserialize<RepositoryState>(File.ReadAllText(_path))!
            : RepositoryState.Empty;
    }

    public bool TryExecuteVCSWriteTransaction(Action<IVcsWriteConnection> action, TransactionDescription description)
    {
        ThrowIf.Argument.IsNull(action);
        lock (_lock)
        {
            var connection = new VcsWriteConnection(_state, _server);
            action(connection);
            Save(connection.State);
        }

        // Always returns true; exceptions from the action propagate to the caller instead of
        // producing false.
        return true;
    }

    public bool TryExecuteWriteTransaction(Action<RepositoryWriteAccess> action)
    {
        ThrowIf.Argument.IsNull(action);
        lock (_lock)
        {
            var access = new RepositoryWriteAccess(_state.Objects);
            action(access);
            Save(_state with { Objects = access.Objects });
        }

        return true;
    }

    public VcsHistory ReadVcsHistory()
    {
        // Reads the field once so that all five values come from the same snapshot.
        var state = _state;
        return new VcsHistory(state.Branches, state.Commits, state.CurrentBranch, state.CurrentCommit,
            state.HasUncommittedChanges);
    }

    private void Save(RepositoryState state)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(_path)!);
        // Writing to a side file and then moving it over the target keeps a crash mid-write from
        // truncating repository.json.
        File.WriteAllText(_path + ".tmp", JsonSerializer.Serialize(state));
        File.Move(_path + ".tmp", _path, overwrite: true);
        // Published only after the file is written, so a failed write leaves memory matching the
        // disk.
        _state = state;
    }
}
