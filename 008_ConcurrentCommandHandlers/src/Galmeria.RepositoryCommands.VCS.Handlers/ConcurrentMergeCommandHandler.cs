/*
 * Merges a commit into the current state inside a version-control write transaction. Two results
 * come back. The return value is the transaction's success flag. The output is whether TryMerge
 * itself reported a merge. Instances are shared per project lifetime scope.
 */
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelsRepository;
using Galmeria.ModelsRepository.DataProvider.TransactionDescriptions;
using Galmeria.RepositoryCommands.Handlers.Base;
using Galmeria.RepositoryCommands.VCS.Content;
using Galmeria.RepositoryCommands.VCS.Handlers.Content;
using Prisarix.Common.Guard;

namespace Galmeria.RepositoryCommands.VCS.Handlers;

[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
internal sealed class ConcurrentMergeCommandHandler : IConcurrentRepositoryCommandHandler<bool, MergeCommand>
{
    private readonly IConcurrentRepository _repository;

    public ConcurrentMergeCommandHandler(IConcurrentRepository repository)
    {
        ThrowIf.Argument.IsNull(repository);
        _repository = repository;
    }

    public bool TryHandle(MergeCommand input, out bool output)
    {
        ThrowIf.Argument.IsNull(input);

        // Starts as false so that the output reads "not merged" if the callback never runs.
        var merged = false;
        // The lambda captures merged and overwrites it with TryMerge's answer. TryMerge's own out
        // value is discarded.
        var result = _repository
            .TryExecuteVCSWriteTransaction(x => merged = x.TryMerge(input.CommitId, out _), 
                TransactionDescription.Merge);
        
        output = merged;
        return result;
    }
}
