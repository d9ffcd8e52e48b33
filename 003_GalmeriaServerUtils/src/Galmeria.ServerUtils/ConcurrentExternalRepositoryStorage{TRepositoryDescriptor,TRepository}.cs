using System.Collections.Concurrent;
using Galmeria.DataStream;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.Implementation;
using Galmeria.Core.Container;
using Galmeria.ServerUtils.Resources;

namespace Galmeria.ServerUtils;

/// <summary>
/// Provide a storage for external repositories checking already defined concurrency.
/// </summary>
/// <typeparam name="TRepositoryDescriptor">Type of a repository descriptor.</typeparam>
/// <typeparam name="TRepository">Type of a repository.</typeparam>
internal sealed class ConcurrentExternalRepositoryStorage<TRepositoryDescriptor, TRepository>
    where TRepositoryDescriptor : IExternalRepositoryDescriptor, new()
    where TRepository : IExternalRepository
{
    private readonly IConcurrentExternalRepositoryCreator<TRepository> _creator;
    /// <summary>
    /// Keyed by descriptor instance. Entries exist from a successful AddRepository until the
    /// repository's lifetime is disposed.
    /// </summary>
    private readonly ConcurrentDictionary<TRepositoryDescriptor, TRepository> _cache = new ();

    /// <summary>
    /// Initializes a new instance of the <see cref="ConcurrentExternalRepositoryStorage{TRepositoryDescriptor, TRepository}"/> type.
    /// </summary>
    /// <param name="creator">Creator provides a repository.</param>
    public ConcurrentExternalRepositoryStorage([NotNull] IConcurrentExternalRepositoryCreator<TRepository> creator)
    {
        Guard.ThrowIf.Argument.IsNull(creator);

        _creator = creator;
    }

    /// <summary>
    /// Opens repository.
    /// </summary>
    /// <param name="externalRepositoryLifetime">Lifetime of a repository will be opened.</param>
    /// <param name="repositoryPath">Path to a repository file which to open.</param>
    /// <returns>Returns a result holding either the descriptor of the opened repository or the error message.</returns>
    public ExternalRepositoryManipulationResult<TRepositoryDescriptor> AddRepository(
        [NotNull] ILifetime externalRepositoryLifetime,
        [NotNull] string repositoryPath)
    {
        Guard.ThrowIf.Argument.IsNull(externalRepositoryLifetime);
        Guard.ThrowIf.Argument.IsNull(repositoryPath);

        try
        {
            // If creation throws, nothing has been cached yet and no dispose action is registered.
            var repository = _creator.Create(externalRepositoryLifetime, repositoryPath);

            // Each added repository gets a freshly constructed descriptor, which is what callers
            // later pass to TryGetRepository.
            var descriptor = new TRepositoryDescriptor();

            _cache[descriptor] = repository;

            // Removal is tied to the lifetime. Once the lifetime is disposed, TryGetRepository for
            // this descriptor returns false.
            externalRepositoryLifetime.AddDisposeAction(() =>
                                                        {
                                                            _cache.TryRemove(descriptor, out _);
                                                        });

            return ExternalRepositoryManipulationResult<TRepositoryDescriptor>.Success(descriptor);
        }
        catch (DependencyResolvingException e)
        {
            // Only the recognised causes become a Fail result. Any other resolving failure is
            // rethrown unchanged.
            if (TryGetErrorDescription(e, out var errorMessage))
                return ExternalRepositoryManipulationResult<TRepositoryDescriptor>.Fail(errorMessage);

            throw;
        }
    }

    /// <summary>
    /// Gets an opened repository.
    /// </summary>
    /// <param name="repositoryDescriptor">Descriptor of repository will be opened.</param>
    /// <param name="repository">When this method returns, contains repository was opened.</param>
    /// <returns><see langword="true" /> when found; otherwise <see langword="false" />.</returns>
    public bool TryGetRepository(
        [NotNull] TRepositoryDescriptor repositoryDescriptor,
        [MaybeNullWhen(false)]out TRepository repository)
    {
        Guard.ThrowIf.Argument.IsNull(repositoryDescriptor);

        return _cache.TryGetValue(repositoryDescriptor, out repository);
    }

    private static bool TryGetErrorDescription(DependencyResolvingException exception, [MaybeNullWhen(false)] out string errorMessage)
    {
        // Exceptions are walked from the outermost to the innermost, and the first recognised one
        // decides the message.
        foreach (var e in EnumerateInnerExceptions(exception))
        {
            if (e is CannotOpenFileException slnEx)
            {
                // A file-open failure passes its own message through. Incompatible data gets the
                // fixed, resource-based version message instead.
                errorMessage = slnEx.Message;
                return true;
            }

            if (e is IncompatibleDataException)
            {
                errorMessage = Strings.TheProjectVersionIsNotSupportedInThisVersionOfTheProgram;
                return true;
            }
        }

        errorMessage = null;
        return false;
    }

    /// <summary>
    /// A null exception yields an empty sequence.
    /// </summary>
    private static IEnumerable<Exception> EnumerateInnerExceptions(Exception? exception)
    {
        while (exception is not null)
        {
            yield return exception;

            exception = exception.InnerException;
        }
    }
}
