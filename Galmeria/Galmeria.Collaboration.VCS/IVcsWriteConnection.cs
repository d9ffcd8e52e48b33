/*
 * Version-control operations on one repository state inside a write transaction.
 * VcsWriteConnection applies them to its own copy of the state, and ConcurrentRepository saves
 * that copy only after the whole action returns.
 */
using Galmeria.Collaboration.Server.Shared;
using Galmeria.ModelsRepository.DataProviderAccess;

namespace Galmeria.Collaboration.VCS;

/// <summary>
/// Операции системы контроля версий репозитория внутри транзакции записи.
/// </summary>
public interface IVcsWriteConnection
{
    void Checkout(CommitId commitId);

    void CreateCommit(string message);

    void CreateCommitInNewBranch(string message, string newBranchName);

    /// <summary>
    /// Returns false with an empty list when the merge is refused outright. Returns false with the
    /// conflicting object ids when both sides changed the same objects differently.
    /// </summary>
    bool TryMerge(CommitId commitId, out IReadOnlyList<string> conflictingObjects);

    void Pull(CancellationToken cancellationToken);

    void PushAll(CancellationToken cancellationToken);

    void PushToCommit(CommitId commitId, CancellationToken cancellationToken);

    void RenameBranch(BranchId branchId, string newName);

    void SetNewConfiguration(ServerConfiguration configuration);

    StripResult TryStrip(CommitId commitId);
}
