// Stand-in for the collaboration server, which is another program: it keeps the pushed branches and commits,
// and the type-definition schema version of the repository they came from, in the folder that the server
// configuration's address names (a folder of this machine).
using System.Text.Json;
using Galmeria.Collaboration.Server.Shared;
using Galmeria.Collaboration.VCS;
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelsRepository.DataProvider.Exceptions;

namespace Galmeria.Collaboration.Server;

[InstancePerMatchingLifetimeScope(typeof(IApplicationLifetimeTag))]
internal sealed class ConcurrentFolderCollaborationServer : IConcurrentCollaborationServer
{
    private const string RepositoryFile = "server-repository.json";
    private readonly object _lock = new();

    public ServerRepository Pull(ServerConfiguration configuration, int supportedSchemaVersion,
        CancellationToken cancellationToken)
    {
        lock (_lock)
        {
            var repository = Read(configuration);
            return repository.SchemaVersion > supportedSchemaVersion
                ? throw new IncompatibleTypeDefinitionSchemaException(repository.SchemaVersion, supportedSchemaVersion)
                : repository;
        }
    }

    public void Push(ServerConfiguration configuration, int schemaVersion, IReadOnlyList<VcsBranch> branches,
        IReadOnlyList<VcsCommit> commits, CancellationToken cancellationToken)
    {
        lock (_lock)
        {
            var repository = Read(configuration);
            var takenNames = branches
                .Where(b => repository.Branches.Any(s => s.Name == b.Name && s.Id != b.Id))
                .Select(b => b.Name)
                .ToList();
            if (takenNames.Count > 0)
            {
                throw new BranchNameException(takenNames);
            }

            var knownCommits = repository.Commits.Select(c => c.Id).ToHashSet();
            var updated = new ServerRepository(
                Math.Max(repository.SchemaVersion, schemaVersion),
                [..repository.Branches.Where(s => branches.All(b => b.Id != s.Id)), ..branches],
                [..repository.Commits, ..commits.Where(c => !knownCommits.Contains(c.Id)).Select(c => c with { Pushed = true })]);

            var file = Path.Combine(configuration.Address, RepositoryFile);
            File.WriteAllText(file + ".tmp", JsonSerializer.Serialize(updated));
            File.Move(file + ".tmp", file, overwrite: true);
        }
    }

    private static ServerRepository Read(ServerConfiguration configuration)
    {
        if (!Directory.Exists(configuration.Address))
        {
            throw new ServerApiException($"The collaboration server '{configuration.Address}' is not reachable.");
        }

        var file = Path.Combine(configuration.Address, RepositoryFile);
        return File.Exists(file)
            ? JsonSerializer.Deserialize<ServerRepository>(File.ReadAllText(file))!
            : new ServerRepository(0, [], []);
    }
}
