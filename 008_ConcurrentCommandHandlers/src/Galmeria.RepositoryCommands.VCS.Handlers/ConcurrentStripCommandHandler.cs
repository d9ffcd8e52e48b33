/*
 * Strips a commit inside a version-control write transaction and maps the strip outcome to a
 * fallible output. A successful strip or a missing commit counts as success. A nonlocal commit or
 * unsaved changes produce a localized failure message. The returned flag reports only whether the
 * transaction ran; the strip outcome is carried in the output.
 */
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelsRepository;
using Galmeria.ModelsRepository.DataProvider.TransactionDescriptions;
using Galmeria.ModelsRepository.DataProviderAccess;
using Galmeria.RepositoryCommands.Base;
using Galmeria.RepositoryCommands.Handlers.Base;
using Galmeria.RepositoryCommands.VCS.Content;
using Galmeria.RepositoryCommands.VCS.Handlers.Content;
using Prisarix.Common.Guard;

namespace Galmeria.RepositoryCommands.VCS.Handlers;

[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
internal sealed class ConcurrentStripCommandHandler : IConcurrentRepositoryCommandHandler<
    IFallibleCommandOutput<EmptyOutput>, StripCommand>
{
    private readonly IConcurrentRepository _repository;

    public ConcurrentStripCommandHandler(IConcurrentRepository repository)
    {
        ThrowIf.Argument.IsNull(repository);
        _repository = repository;
    }

    public bool TryHandle(StripCommand input, out IFallibleCommandOutput<EmptyOutput> output)
    {
        ThrowIf.Argument.IsNull(input);

        // Defaults to success, so if the callback never runs the output still reports success.
        var outputResult = FallibleCommandOutput.Success();

        var result = _repository.TryExecuteVCSWriteTransaction(vcsWriteConnection =>
        {
            var stripResult = vcsWriteConnection.TryStrip(input.CommitId);

            switch (stripResult)
            {
                case StripResult.Success:
                // A commit that is not found falls through to success, leaving the default output
                // in place.
                case StripResult.NotFoundCommit: break;
                case StripResult.NonlocalCommit:
                    // The failure message is a localized "cannot strip" text wrapping the specific
                    // reason.
                    outputResult = FallibleCommandOutput.Fail(
                        Resources.Strings.CanNotStrip(Resources.Strings.NonlocalCommitStripError));
                    break;
                case StripResult.UnsavedChanges:
                    outputResult = FallibleCommandOutput.Fail(
                        Resources.Strings.CanNotStrip(Resources.Strings.HasUncommitedChangesStripError));
                    break;
                default:
                    // Any other StripResult value throws from inside the transaction callback.
                    throw new ArgumentOutOfRangeException(nameof(stripResult));
            }
        }, TransactionDescription.Strip);

        // The output holds whatever the callback last assigned; the returned flag is independent
        // of it.
        output = outputResult;
        return result;
    }
}
