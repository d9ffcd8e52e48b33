/*
 * Pulls from the server inside a version-control write transaction, with no cancellation
 * available. The result is reported through VcsCommandResult. A schema incompatibility exception
 * becomes a failed result with a localized message, and the command still reports itself as
 * handled. Server API and branch name exceptions are turned into failed results by the base
 * class's TryHandle. Any other exception propagates.
 */
using Galmeria.Collaboration.Server.Shared;
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelsRepository;
using Galmeria.ModelsRepository.DataProvider.Exceptions;
using Galmeria.ModelsRepository.DataProvider.TransactionDescriptions;
using Galmeria.RepositoryCommands.VCS.Content;
using Galmeria.RepositoryCommands.VCS.Handlers.Content;
using Galmeria.RepositoryCommands.VCS.Handlers.Resources;
using Prisarix.Common.Guard;
using System.Diagnostics.CodeAnalysis;

namespace Galmeria.RepositoryCommands.VCS.Handlers;

[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
internal sealed class ConcurrentPullCommandHandler : ConcurrentVcsCommandHandlerBase<PullCommand>
{
    private readonly IConcurrentRepository _repository;

    public ConcurrentPullCommandHandler(IConcurrentRepository repository)
    {
        ThrowIf.Argument.IsNull(repository);
        _repository = repository;
    }

    [SuppressMessage("ReSharper", "CommentTypo")]
    protected override bool TryHandleInternal(PullCommand input, out VcsCommandResult output)
    {
        bool result;
        // Only IncompatibleTypeDefinitionSchemaException is caught here. Everything else reaches
        // the base class or the caller.
        try
        {
            result = _repository
                .TryExecuteVCSWriteTransaction(connection => connection.Pull(CancellationToken.None),
                    TransactionDescription.Pull);
            // A success result is set whenever the transaction call returns normally, even if it
            // returned false. The returned flag carries that distinction.
            output = new VcsCommandResult(true, string.Empty);
        }
        catch (IncompatibleTypeDefinitionSchemaException)
        {
            output = new VcsCommandResult(false, Strings.IncompatibleRepositoryVersion);
            // Returning true marks the command as handled. The failure itself is carried in the
            // output's message.
            return true;
        }

        return result;
    }
}
