/*
 * Creates a commit in a newly named branch by running a write transaction that passes the
 * command's commit message and new branch name together. It returns the transaction's success flag
 * with an empty output. The attribute binds one instance per project lifetime scope.
 */
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelsRepository;
using Galmeria.ModelsRepository.DataProvider.TransactionDescriptions;
using Galmeria.RepositoryCommands.Base;
using Galmeria.RepositoryCommands.Handlers.Base;
using Galmeria.RepositoryCommands.VCS.Content;
using Galmeria.RepositoryCommands.VCS.Handlers.Content;
using Prisarix.Common.Guard;

namespace Galmeria.RepositoryCommands.VCS.Handlers;

[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
internal sealed class ConcurrentCreateCommitInNewBranchCommandHandler : IConcurrentRepositoryCommandHandler<EmptyOutput,
    CreateCommitInNewBranchCommand>
{
    private readonly IConcurrentRepository _repository;

    public ConcurrentCreateCommitInNewBranchCommandHandler(IConcurrentRepository repository)
    {
        ThrowIf.Argument.IsNull(repository);
        _repository = repository;
    }

    public bool TryHandle(CreateCommitInNewBranchCommand input, out EmptyOutput output)
    {
        // A null command throws before any transaction starts.
        ThrowIf.Argument.IsNull(input);

        output = default;

        // The commit and the branch creation happen in one call inside one transaction. This
        // transaction uses the same Commit description as the plain commit handler.
        return _repository
            .TryExecuteVCSWriteTransaction(x => x.CreateCommitInNewBranch(input.CommitMessage, input.NewBranchName),
                TransactionDescription.Commit);
    }
}
