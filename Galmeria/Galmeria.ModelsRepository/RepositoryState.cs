using System.Collections.Immutable;
using Galmeria.Collaboration.Server.Shared;
using Galmeria.Collaboration.VCS;

namespace Galmeria.ModelsRepository;

/// <summary>
/// Всё, что репозиторий хранит в папке проекта: объекты (с незафиксированными изменениями), коммиты, ветки,
/// текущие ветку и коммит и адрес сервера.
/// </summary>
internal sealed record RepositoryState(
    ImmutableDictionary<string, string> Objects,
    ImmutableList<VcsCommit> Commits,
    ImmutableList<VcsBranch> Branches,
    BranchId? CurrentBranch,
    CommitId? CurrentCommit,
    ServerConfiguration? Server)
{
    public static RepositoryState Empty { get; } = new(ImmutableDictionary<string, string>.Empty, [], [], null, null, null);

    public bool HasUncommittedChanges
    {
        get
        {
            var committed = CurrentCommit is { } current
                ? FindCommit(current)!.Objects
                : ImmutableDictionary<string, string>.Empty;
            return committed.Count != Objects.Count ||
                   Objects.Any(o => !committed.TryGetValue(o.Key, out var value) || value != o.Value);
        }
    }

    public VcsCommit? FindCommit(CommitId id) => Commits.Find(c => c.Id == id);

    /// <summary>
    /// Коммит <paramref name="id"/> и все его предки.
    /// </summary>
    public HashSet<CommitId> Ancestors(CommitId id)
    {
        var ancestors = new HashSet<CommitId>();
        var pending = new Stack<CommitId>([id]);
        while (pending.TryPop(out var next))
        {
            if (ancestors.Add(next))
            {
                FindCommit(next)?.Parents.ToList().ForEach(pending.Push);
            }
        }

        return ancestors;
    }
}
