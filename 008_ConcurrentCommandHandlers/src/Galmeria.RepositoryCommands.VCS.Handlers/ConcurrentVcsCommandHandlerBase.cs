/*
 * A template for handlers that return VcsCommandResult. TryHandle rejects a null command, then
 * calls the subclass's TryHandleInternal. It turns ServerApiException and BranchNameException into
 * a failed result while still returning true. Any other exception propagates to the caller.
 */
using Galmeria.Collaboration.Server.Shared;
using Galmeria.Collaboration.VCS;
using Galmeria.RepositoryCommands.Base;
using Galmeria.RepositoryCommands.Handlers.Base;
using Galmeria.RepositoryCommands.VCS.Content;
using Galmeria.RepositoryCommands.VCS.Handlers.Content;
using Prisarix.Common.Guard;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Galmeria.RepositoryCommands.VCS.Handlers;

internal abstract class ConcurrentVcsCommandHandlerBase<TCommand> : IConcurrentRepositoryCommandHandler<VcsCommandResult,
    TCommand>
    where TCommand : IRepositoryCommand<VcsCommandResult>
{
    public bool TryHandle(TCommand input, out VcsCommandResult output)
    {
        ThrowIf.Argument.IsNull(input);

        try
        {
            return TryHandleInternal(input, out output);
        }
        catch (ServerApiException ex)
        {
            // The server's error description becomes the failure message. Returning true signals
            // that the command was handled.
            output = new VcsCommandResult(false, ex.ErrorDescription);
            return true;
        }
        catch (BranchNameException ex)
        {
            // Each name is quoted and the names are joined with commas. For example, names main
            // and dev yield 'main', 'dev'.
            var branchNames = string.Join(", ",
                Enumerable.Select(ex.BranchesNames, static name => "'" + name + "'"));

            output = new VcsCommandResult(false,
                Resources.Strings.BranchesWithNameAlreadyExistsOnTheRemoteServer_RenameYourBranch(branchNames));
            return true;
        }
    }

    /// <summary>
    /// Implementations receive a non-null command. Exceptions of the two types caught above may be
    /// thrown freely; other exceptions escape TryHandle unchanged.
    /// </summary>
    protected abstract bool TryHandleInternal(TCommand input, out VcsCommandResult output);
}
