/*
 * Command records for version-control operations, each tied to its output type through
 * IRepositoryCommand. They carry the arguments for the corresponding IVcsWriteConnection
 * operations. Commands with EmptyOutput return nothing, MergeCommand returns a bool, the pull and
 * push commands return a VcsCommandResult, and StripCommand returns a fallible output that can
 * carry a message.
 */
using Galmeria.Collaboration.Server.Shared;
using Galmeria.Collaboration.VCS;
using Galmeria.RepositoryCommands.Base;
using Galmeria.RepositoryCommands.VCS.Handlers.Content;

namespace Galmeria.RepositoryCommands.VCS.Content;

public sealed record CheckoutCommand(CommitId CommitId) : IRepositoryCommand<EmptyOutput>;

public sealed record CreateCommitCommand(string CommitMessage) : IRepositoryCommand<EmptyOutput>;

public sealed record CreateCommitInNewBranchCommand(string CommitMessage, string NewBranchName)
    : IRepositoryCommand<EmptyOutput>;

public sealed record MergeCommand(CommitId CommitId) : IRepositoryCommand<bool>;

/// <summary>
/// Pull and PushAll take no arguments; the cancellation token is not part of any command.
/// </summary>
public sealed record PullCommand : IRepositoryCommand<VcsCommandResult>;

public sealed record PushAllCommand : IRepositoryCommand<VcsCommandResult>;

public sealed record PushSelectedCommitCommand(CommitId CommitId) : IRepositoryCommand<VcsCommandResult>;

public sealed record RenameBranchCommand(BranchId Id, string NewName) : IRepositoryCommand<EmptyOutput>;

public sealed record SetServerConfigurationCommand(ServerConfiguration Configuration) : IRepositoryCommand<EmptyOutput>;

public sealed record StripCommand(CommitId CommitId) : IRepositoryCommand<IFallibleCommandOutput<EmptyOutput>>;
