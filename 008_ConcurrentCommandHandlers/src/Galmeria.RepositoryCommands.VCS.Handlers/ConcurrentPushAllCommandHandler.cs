/*
 * Pushes all local commits to the server inside a version-control write transaction, with no
 * cancellation. The output is a success result whenever the call returns normally. Server API and
 * branch name exceptions are translated into failed results by the base class. Instances are
 * shared per project lifetime scope.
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
internal sealed class ConcurrentPushAllCommandHandler : ConcurrentVcsCommandHandlerBase<PushAllCommand>
{
    private readonly IConcurrentRepository _repository;

    public ConcurrentPushAllCommandHandler(IConcurrentRepository repository)
    {
        ThrowIf.Argument.IsNull(repository);
        _repository = repository;
    }

    [SuppressMessage("ReSharper", "CommentTypo")]
    protected override bool TryHandleInternal(PushAllCommand input, out VcsCommandResult output)
    {
        // The input is not read here. The base class has already rejected a null command before
        // this runs.
        var result = _repository
            .TryExecuteVCSWriteTransaction(connection => connection.PushAll(CancellationToken.None),
                TransactionDescription.Pull);
        // The output says success even when the transaction flag is false. Callers must check the
        // returned flag as well.
        output = new VcsCommandResult(true, string.Empty);
        return result;
    }
}
