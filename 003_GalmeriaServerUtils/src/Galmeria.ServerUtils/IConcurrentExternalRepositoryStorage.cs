/*
 * Declares opening an existing external repository for read and creating a new one for write, each
 * tied to a lifetime and a path and each returning a manipulation result that wraps a descriptor.
 * The Try methods then resolve a descriptor back to the repository object.
 */
using System.Diagnostics.CodeAnalysis;
using Galmeria.Core.Container;
using Galmeria.ModelsRepository;
using Galmeria.ModelsRepository.DataProvider;

namespace Galmeria.ServerUtils
{
    public interface IConcurrentExternalRepositoryStorage
    {
        ExternalRepositoryManipulationResult<ExternalReadAccessRepositoryDescriptor> OpenExistingRepositoryForRead(ILifetime externalRepositoryLifetime, string repositoryPath);
        ExternalRepositoryManipulationResult<ExternalWriteAccessRepositoryDescriptor> CreateNewRepositoryForWrite(ILifetime externalRepositoryLifetime, string repositoryPath);
        /// <summary>
        /// MaybeNullWhen(false) means the out repository must not be used when the method returns
        /// false.
        /// </summary>
        bool TryGetReadAccessRepository(ExternalReadAccessRepositoryDescriptor repositoryDescriptor, [MaybeNullWhen(false)] out IExternalReadAccessRepository repository);
        bool TryGetWriteAccessRepository(ExternalWriteAccessRepositoryDescriptor repositoryDescriptor, [MaybeNullWhen(false)] out IExternalWriteAccessRepository repository);
    }
}
