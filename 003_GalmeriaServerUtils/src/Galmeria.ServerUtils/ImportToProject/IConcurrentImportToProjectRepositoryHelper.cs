/*
 * Declares helpers for reading objects from, and importing objects out of, an external repository
 * into a project repository. Each operation exists in two forms: one takes a repository path and
 * the other an already opened read descriptor. Callers pass selectors that choose which objects to
 * read or which root objects to import.
 */
using System;
using System.Collections.Generic;
using Galmeria.Cloning.Data;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.Objects;
using Galmeria.ModelsRepository.ObjectsProperties;
using Galmeria.ModelsRepository.ObjectsProperties.ItemFilters;
using Galmeria.ModelsRepository.ObjectsProperties.PropertyDefinitions.SystemDefinitions;
using Galmeria.ModelsRepository.ObjectsProperties.PropertyValueOperations;
using Galmeria.ModelsRepository.Products;
using Galmeria.ModelsRepository.Views;
using Prisarix.Collections.WriteProtected.Constant.List;
using Prisarix.Common.Logging;

namespace Galmeria.ServerUtils.ImportToProject
{
    public interface IConcurrentImportToProjectRepositoryHelper
    {
        /// <summary>
        /// The selector runs against a read connection to the repository at the path and must
        /// return the wanted objects as a ConstantList. The result comes back through output.
        /// </summary>
        bool TryGetObjectsFromRepository<T>(string repositoryPath, Func<IRepositoryReadConnection, ConstantList<T>> selector, out ConstantList<T> output);
        /// <summary>
        /// Same as the path overload, but reads through an existing read-access descriptor.
        /// </summary>
        bool TryGetObjectsFromRepository<T>(ExternalReadAccessRepositoryDescriptor repositoryDescriptor, Func<IRepositoryReadConnection, ConstantList<T>> selector, out ConstantList<T> output);

        /// <summary>
        /// Imports the root objects chosen by the selector into the destination access, using the
        /// given cloning parameters and the import strategy for objects that may already exist.
        /// </summary>
        void ImportFrom(
            string repositoryPath,
            Func<ICloningRepositoryReadAccess, IEnumerable<IReadOnlyRepositoryRootObject>> sourceObjectsSelector,
            ICloningRepositoryAccess destinationRepositoryAccess,
            CloningParameters cloningParameters,
            ImportStrategy importStrategy);

        /// <summary>
        /// Descriptor-based form of the import above.
        /// </summary>
        void ImportFrom(
            ExternalReadAccessRepositoryDescriptor repositoryDescriptor,
            Func<ICloningRepositoryReadAccess, IEnumerable<IReadOnlyRepositoryRootObject>> sourceObjectsSelector,
            ICloningRepositoryAccess destinationRepositoryAccess,
            CloningParameters cloningParameters,
            ImportStrategy importStrategy);

        /// <summary>
        /// Path-based import that reports success as a bool and hands back the imported root
        /// objects in importResult.
        /// </summary>
        bool TryImportFrom(
            string repositoryPath,
            Func<ICloningRepositoryReadAccess, IEnumerable<IReadOnlyRepositoryRootObject>> sourceObjectsSelector,
            ICloningRepositoryAccess destinationRepositoryAccess,
            CloningParameters cloningParameters,
            ImportStrategy importStrategy,
            out ConstantList<IReadOnlyRepositoryRootObject> importResult);

        /// <summary>
        /// Runs the selector on the external repository and compares the result against read-only
        /// access to the destination. The relation trees, with conflicts, come back through roots.
        /// </summary>
        bool TryCheckForImportConflicts(
            ExternalReadAccessRepositoryDescriptor repositoryDescriptor,
            Func<ICloningRepositoryReadAccess, IEnumerable<IReadOnlyRepositoryRootObject>> sourceObjectsSelector,
            IRepositoryReadAccess destinationRepositoryAccess, out ConstantList<ImportedObjectRelationsTreeNodeWithConflicts> roots);
    }
}
