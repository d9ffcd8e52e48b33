/*
 * Pushes commits up to the one given by the command's id, inside a version-control write
 * transaction with no cancellation. It reports success through VcsCommandResult whenever the call
 * returns normally. Server API and branch name exceptions are converted into failed results by the
 * base class. One instance is kept per project lifetime scope.
 */
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelsRepository;
using Galmeria.ModelsRepository.DataProvider.TransactionDescriptions;
using Galmeria.RepositoryCommands.VCS.Content;
using Galmeria.RepositoryCommands.VCS.Handlers.Content;
using Prisarix.Common.Guard;
using System.Diagnostics.CodeAnalysis;

namespace Galmeria.RepositoryCommands.VCS.Handlers;

[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
internal sealed class ConcurrentPushSelectedCommitCommandHandler : ConcurrentVcsCommandHandlerBase<
    PushSelectedCommitCommand>
{
    private readonly IConcurrentRepository _repository;

    public ConcurrentPushSelectedCommitCommandHandler(IConcurrentRepository repository)
    {
        ThrowIf.Argument.IsNull(repository);
        _repository = repository;
    }

    [SuppressMessage("ReSharper", "CommentTypo")]
    protected override bool TryHandleInternal(PushSelectedCommitCommand input, out VcsCommandResult output)
    {
        // A null command throws ArgumentNullException. Here that is only reachable if this method
        // is invoked directly, since the base already checks.
        ThrowIf.Argument.IsNull(input);

        var result = _repository
            .TryExecuteVCSWriteTransaction(connection => connection.PushToCommit(input.CommitId, CancellationToken.None),
                TransactionDescription.Pull);
        
        // The output reports success regardless of the returned flag. Only exceptions, handled by
        // the base, produce a failed result.
        output = new VcsCommandResult(true, string.Empty);
        return result;
    }
}
