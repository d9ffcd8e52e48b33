/*
 * Renames the branch identified by the command's id to its new name inside a version-control write
 * transaction. It returns whether that transaction ran, with an empty output. One instance is kept
 * per project lifetime scope.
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
internal sealed class ConcurrentRenameBranchCommandHandler : IConcurrentRepositoryCommandHandler<EmptyOutput,
    RenameBranchCommand>
{
    private readonly IConcurrentRepository _repository;

    public ConcurrentRenameBranchCommandHandler(IConcurrentRepository repository)
    {
        ThrowIf.Argument.IsNull(repository);
        _repository = repository;
    }

    public bool TryHandle(RenameBranchCommand input, out EmptyOutput output)
    {
        // A null command throws before the repository is used.
        ThrowIf.Argument.IsNull(input);

        var result = _repository
            .TryExecuteVCSWriteTransaction(x => x.RenameBranch(input.Id, input.NewName),
                TransactionDescription.RenameBranch);
        
        // The output is assigned only after the transaction returns. If the rename throws, the
        // exception propagates and the output is never observed.
        output = default;
        return result;
    }
}
