/*
 * Keeps read-access and write-access external repositories in two separate generic storages, each
 * built around its own creator, and exposes both through one IConcurrentExternalRepositoryStorage.
 * Opening or creating a repository adds it to the matching storage and returns a descriptor for
 * it. The Try methods look a descriptor up only in the storage of its own kind. Each entry is
 * removed again when the lifetime passed at opening is disposed.
 */
using JetBrains.Annotations;
using Galmeria.Core.Container;
using Galmeria.ModelsRepository;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.Implementation;
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;

namespace Galmeria.ServerUtils;

[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
internal sealed class ConcurrentExternalRepositoryStorage : IConcurrentExternalRepositoryStorage
{
    /// <summary>
    /// Read descriptors are keys only in this storage. A read descriptor is never looked up in the
    /// write storage.
    /// </summary>
    private readonly ConcurrentExternalRepositoryStorage<ExternalReadAccessRepositoryDescriptor, IExternalReadAccessRepository> _readAccessStorage;

    private readonly ConcurrentExternalRepositoryStorage<ExternalWriteAccessRepositoryDescriptor, IExternalWriteAccessRepository>
        _writeAccessStorage;

    public ConcurrentExternalRepositoryStorage([NotNull] IConcurrentExternalRepositoryCreator<IExternalReadAccessRepository> readCreator,
                                               [NotNull] IConcurrentExternalRepositoryCreator<IExternalWriteAccessRepository> writeCreator)
    {
        Guard.ThrowIf.Argument.IsNull(readCreator);
        Guard.ThrowIf.Argument.IsNull(writeCreator);

        _readAccessStorage = new ConcurrentExternalRepositoryStorage<ExternalReadAccessRepositoryDescriptor, IExternalReadAccessRepository>(readCreator);
        _writeAccessStorage = new ConcurrentExternalRepositoryStorage<ExternalWriteAccessRepositoryDescriptor, IExternalWriteAccessRepository>(writeCreator);
    }

    public ExternalRepositoryManipulationResult<ExternalReadAccessRepositoryDescriptor> OpenExistingRepositoryForRead(
        ILifetime externalRepositoryLifetime,
        string repositoryPath)
    {
        // The path is checked before the lifetime, so when both are null the error names
        // repositoryPath.
        Guard.ThrowIf.Argument.IsNull(repositoryPath);
        Guard.ThrowIf.Argument.IsNull(externalRepositoryLifetime);

        // Creates the repository through the read creator under the given lifetime. A
        // DependencyResolvingException whose inner chain holds a recognised file or version error
        // comes back as a Fail result; any other exception is thrown.
        return _readAccessStorage.AddRepository(externalRepositoryLifetime, repositoryPath);
    }

    public ExternalRepositoryManipulationResult<ExternalWriteAccessRepositoryDescriptor> CreateNewRepositoryForWrite(
        ILifetime externalRepositoryLifetime,
        string repositoryPath)
    {
        Guard.ThrowIf.Argument.IsNull(repositoryPath);
        Guard.ThrowIf.Argument.IsNull(externalRepositoryLifetime);

        return _writeAccessStorage.AddRepository(externalRepositoryLifetime, repositoryPath);
    }

    public bool TryGetWriteAccessRepository(ExternalWriteAccessRepositoryDescriptor repositoryDescriptor, [MaybeNullWhen(false)]out IExternalWriteAccessRepository repository)
    {
        Guard.ThrowIf.Argument.IsNull(repositoryDescriptor);

        // Returns false when the descriptor was never added here or when its lifetime has already
        // been disposed.
        return _writeAccessStorage.TryGetRepository(repositoryDescriptor, out repository);
    }

    public bool TryGetReadAccessRepository(ExternalReadAccessRepositoryDescriptor repositoryDescriptor, [MaybeNullWhen(false)]out IExternalReadAccessRepository repository)
    {
        Guard.ThrowIf.Argument.IsNull(repositoryDescriptor);

        return _readAccessStorage.TryGetRepository(repositoryDescriptor, out repository);
    }
}
