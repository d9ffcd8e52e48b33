/*
 * Checks out a commit by running a version-control write transaction on the concurrent repository,
 * passing the command's commit id. It returns the transaction's success flag. The class attribute
 * ties one instance to each project lifetime scope.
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
internal sealed class ConcurrentCheckoutCommandHandler : IConcurrentRepositoryCommandHandler<EmptyOutput, CheckoutCommand>
{
    private readonly IConcurrentRepository _repository;

    public ConcurrentCheckoutCommandHandler(IConcurrentRepository repository)
    {
        ThrowIf.Argument.IsNull(repository);
        _repository = repository;
    }

    public bool TryHandle(CheckoutCommand input, out EmptyOutput output)
    {
        // A null command throws before the repository is touched.
        ThrowIf.Argument.IsNull(input);

        // EmptyOutput carries no data, so it is set up front and stays the same whether the
        // transaction succeeds or not.
        output = default;

        return _repository
            .TryExecuteVCSWriteTransaction(x => x.Checkout(input.CommitId), TransactionDescription.Checkout);
    }
}
