/*
 * Applies version-control operations to a private copy of the repository state. Each method builds
 * a new immutable RepositoryState and assigns it to State, which the calling transaction saves
 * afterwards. A commit snapshots the whole object map and records its parents and branch.
 * Ancestors follows parents to decide reachability for merge, push and strip. Pull and the push
 * methods call the collaboration server using the stored configuration and mark the affected
 * commits as pushed.
 */
using System.Collections.Immutable;
using Galmeria.Collaboration.Server.Shared;
using Galmeria.Collaboration.VCS;
using Galmeria.ModelsRepository.DataProviderAccess;
using Prisarix.Common.Guard;

namespace Galmeria.ModelsRepository;

/// <summary>
/// Операции контроля версий над состоянием репозитория; транзакция сохраняет <see cref="State"/>, только если
/// действие завершилось без исключения.
/// </summary>
internal sealed class VcsWriteConnection(RepositoryState state, IConcurrentCollaborationServer server) : IVcsWriteConnection
{
    private const string DefaultBranchName = "main";

    public RepositoryState State { get; private set; } = state;

    /// <summary>
    /// Replaces the working objects with the commit's snapshot and moves to the commit's branch,
    /// overwriting any uncommitted changes. An unknown commit throws ArgumentException.
    /// </summary>
    public void Checkout(CommitId commitId)
    {
        var commit = GetCommit(commitId);
        State = State with
        {
            Objects = commit.Objects.ToImmutableDictionary(), CurrentBranch = commit.Branch, CurrentCommit = commit.Id
        };
    }

    public void CreateCommit(string message)
    {
        ThrowIf.Argument.IsNull(message);
        // With no current branch, as in a fresh repository, a branch named main is created first.
        // The first commit has no parents.
        AddCommit(message, State.CurrentBranch ?? AddBranch(DefaultBranchName), ParentsOfNewCommit());
    }

    public void CreateCommitInNewBranch(string message, string newBranchName)
    {
        ThrowIf.Argument.IsNull(message).IsNull(newBranchName);
        // AddBranch runs before ParentsOfNewCommit; it changes only the current branch, so the new
        // commit's parent is still the current commit.
        AddCommit(message, AddBranch(newBranchName), ParentsOfNewCommit());
    }

    public bool TryMerge(CommitId commitId, out IReadOnlyList<string> conflictingObjects)
    {
        conflictingObjects = [];
        // Refused with no conflicts in four cases: the target commit is unknown, there is no
        // current commit, the working objects differ from the current commit, or the target is
        // already an ancestor of the current commit.
        if (State.FindCommit(commitId) is not { } other || State.CurrentCommit is not { } current ||
            State.HasUncommittedChanges || State.Ancestors(current).Contains(commitId))
        {
            return false;
        }

        // The base is whichever common ancestor appears last in Commits, or an empty map when
        // there is none.
        var common = State.Ancestors(current);
        common.IntersectWith(State.Ancestors(commitId));
        var baseObjects = State.Commits.FindLast(c => common.Contains(c.Id))?.Objects ??
                          ImmutableDictionary<string, string>.Empty;

        var merged = ImmutableDictionary.CreateBuilder<string, string>();
        var conflicts = new List<string>();
        foreach (var id in State.Objects.Keys.Union(other.Objects.Keys))
        {
            var mine = State.Objects.GetValueOrDefault(id);
            var theirs = other.Objects.GetValueOrDefault(id);
            var original = baseObjects.GetValueOrDefault(id);
            // Three-way rule per object id, where null means absent. It is a conflict only when
            // all three values differ. Otherwise take theirs if mine equals the base, else mine,
            // and drop the id when the chosen value is null. Example: base a, mine a, theirs b
            // gives b; base a, mine absent, theirs a drops the object; base a, mine b, theirs c
            // conflicts.
            if (mine != theirs && mine != original && theirs != original)
            {
                conflicts.Add(id);
            }
            else if ((mine == original ? theirs : mine) is { } value)
            {
                merged[id] = value;
            }
        }

        // On any conflict State is left untouched and the full list of conflicting ids is
        // returned.
        if (conflicts.Count > 0)
        {
            conflictingObjects = conflicts;
            return false;
        }

        // The merge commit goes on the current branch, with the current commit as first parent and
        // the merged commit as second.
        State = State with { Objects = merged.ToImmutable() };
        AddCommit($"Merge {commitId}", State.CurrentBranch!.Value, [current, commitId]);
        return true;
    }

    public void Pull(CancellationToken cancellationToken)
    {
        // Adds only commits and branches whose ids are not yet known, so local branch names are
        // kept and pulled commits are flagged as pushed. Working objects and the current commit
        // stay as they were. With no server configured, RequireServer throws ServerApiException.
        var remote = server.Pull(RequireServer(), RepositorySchema.TypeDefinitionSchemaVersion, cancellationToken);
        var knownCommits = State.Commits.Select(c => c.Id).ToHashSet();
        var knownBranches = State.Branches.Select(b => b.Id).ToHashSet();
        State = State with
        {
            Branches = State.Branches.AddRange(remote.Branches.Where(b => !knownBranches.Contains(b.Id))),
            Commits = State.Commits.AddRange(remote.Commits.Where(c => !knownCommits.Contains(c.Id))
                .Select(c => c with { Pushed = true }))
        };
    }

    public void PushAll(CancellationToken cancellationToken) =>
        Push(State.Commits.Where(c => !c.Pushed).ToList(), cancellationToken);

    public void PushToCommit(CommitId commitId, CancellationToken cancellationToken)
    {
        // Sends only the unpushed commits among commitId and its ancestors.
        var ancestors = State.Ancestors(GetCommit(commitId).Id);
        Push(State.Commits.Where(c => !c.Pushed && ancestors.Contains(c.Id)).ToList(), cancellationToken);
    }

    public void RenameBranch(BranchId branchId, string newName)
    {
        ThrowIf.Argument.IsNull(newName);
        var branch = State.Branches.Find(b => b.Id == branchId) ??
                     throw new ArgumentException($"Branch {branchId} is not found", nameof(branchId));
        State = State with { Branches = State.Branches.Replace(branch, branch with { Name = newName }) };
    }

    public void SetNewConfiguration(ServerConfiguration configuration)
    {
        ThrowIf.Argument.IsNull(configuration);
        State = State with { Server = configuration };
    }

    public StripResult TryStrip(CommitId commitId)
    {
        if (State.FindCommit(commitId) is not { } stripped)
        {
            return StripResult.NotFoundCommit;
        }

        if (State.HasUncommittedChanges)
        {
            return StripResult.UnsavedChanges;
        }

        // A commit is removed when the stripped commit is among its ancestors, which covers the
        // stripped commit itself and all of its descendants. Example: in a→b→c, stripping b
        // removes b and c.
        var removed = State.Commits.Where(c => State.Ancestors(c.Id).Contains(commitId)).ToList();
        // If any commit to be removed has already reached the server, nothing changes.
        if (removed.Any(c => c.Pushed))
        {
            return StripResult.NonlocalCommit;
        }

        var commits = State.Commits.RemoveAll(removed.Contains);
        // When the current commit is removed, moves to the stripped commit's first parent and
        // restores its objects. With no parent, the objects become empty, the current commit
        // becomes null and the current branch is kept.
        if (State.CurrentCommit is { } current && removed.Exists(c => c.Id == current))
        {
            var parent = stripped.Parents.Count > 0 ? State.FindCommit(stripped.Parents[0]) : null;
            State = State with
            {
                Objects = parent?.Objects.ToImmutableDictionary() ?? ImmutableDictionary<string, string>.Empty,
                CurrentBranch = parent?.Branch ?? State.CurrentBranch,
                CurrentCommit = parent?.Id
            };
        }

        State = State with
        {
            Commits = commits,
            Branches = State.Branches.RemoveAll(b => b.Id != State.CurrentBranch && !commits.Exists(c => c.Branch == b.Id))
        };
        return StripResult.Success;
    }

    private void Push(IReadOnlyList<VcsCommit> commits, CancellationToken cancellationToken)
    {
        // Sends only the branches that the pushed commits belong to.
        var branches = State.Branches.Where(b => commits.Any(c => c.Branch == b.Id)).ToList();
        server.Push(RequireServer(), RepositorySchema.TypeDefinitionSchemaVersion, branches, commits, cancellationToken);
        // Commits are flagged only after server.Push returns, so a failed push leaves them
        // unpushed.
        State = State with
        {
            Commits = State.Commits.Select(c => commits.Contains(c) ? c with { Pushed = true } : c).ToImmutableList()
        };
    }

    private ServerConfiguration RequireServer() =>
        State.Server ?? throw new ServerApiException("No collaboration server is configured.");

    private VcsCommit GetCommit(CommitId commitId) =>
        State.FindCommit(commitId) ?? throw new ArgumentException($"Commit {commitId} is not found", nameof(commitId));

    /// <summary>
    /// A new commit's only parent is the current commit, or it has none when there is no current
    /// commit.
    /// </summary>
    private CommitId[] ParentsOfNewCommit() => State.CurrentCommit is { } parent ? [parent] : [];

    private BranchId AddBranch(string name)
    {
        var branch = new VcsBranch(new BranchId(NewId()), name);
        // Adding a branch also makes it the current branch.
        State = State with { Branches = State.Branches.Add(branch), CurrentBranch = branch.Id };
        return branch.Id;
    }

    private void AddCommit(string message, BranchId branch, CommitId[] parents)
    {
        // The commit keeps the current immutable object map, so later edits do not change it, and
        // it starts as unpushed.
        var commit = new VcsCommit(new CommitId(NewId()), parents, message, branch, State.Objects, false);
        State = State with { Commits = State.Commits.Add(commit), CurrentBranch = branch, CurrentCommit = commit.Id };
    }

    /// <summary>
    /// Ids are the first 8 of a new GUID's 32 hex digits.
    /// </summary>
    private static string NewId() => Guid.NewGuid().ToString("N")[..8];
}
