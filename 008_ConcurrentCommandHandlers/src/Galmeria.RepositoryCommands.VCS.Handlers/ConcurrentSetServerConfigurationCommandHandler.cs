/*
 * Applies a new server configuration from the command inside a version-control write transaction
 * on the concurrent repository. It returns the transaction's success flag with an empty output.
 * Exceptions from the repository are not caught here. The attribute shares one instance per
 * project lifetime scope.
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
internal sealed class ConcurrentSetServerConfigurationCommandHandler : IConcurrentRepositoryCommandHandler<EmptyOutput,
    SetServerConfigurationCommand>
{
    private readonly IConcurrentRepository _repository;

    public ConcurrentSetServerConfigurationCommandHandler(IConcurrentRepository repository)
    {
        ThrowIf.Argument.IsNull(repository);
        _repository = repository;
    }

    public bool TryHandle(SetServerConfigurationCommand input, out EmptyOutput output)
    {
        // A null command throws before any transaction.
        ThrowIf.Argument.IsNull(input);

        // Set first, so the empty output is assigned before the transaction is attempted.
        output = default;

        return _repository
            .TryExecuteVCSWriteTransaction(connection => connection.SetNewConfiguration(input.Configuration),
                TransactionDescription.Pull);
    }
}
