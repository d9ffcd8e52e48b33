/*
 * Reads root objects from external repositories that are opened for read, and copies them into a
 * destination repository through the cloner. Path-based overloads open the repository inside a
 * short nested lifetime, turn it into a descriptor, and then delegate to the descriptor-based
 * overloads. Each overload that reads opens a read connection that stays open while the caller's
 * selector runs and the results are cloned. The Try variants report imported objects and return
 * false when nothing came through. TryCheckForImportConflicts walks the references of each
 * selected object and builds a tree of products that already have a counterpart in the
 * destination.
 */
using Galmeria.Cloning.Data;
using Galmeria.Core.Container;
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelsRepository;
using Galmeria.ModelsRepository.Cloning;
using Galmeria.ModelsRepository.Cloning.ReferenceTraverser;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.Objects;
using Galmeria.ModelsRepository.Products;
using Prisarix.Collections.WriteProtected.Constant.List;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Galmeria.ServerUtils.ImportToProject
{
    /// <summary>
    /// One instance is shared per lifetime scope that matches IProjectLifetimeTag, so every field
    /// below is shared by all imports made within that scope.
    /// </summary>
    [InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
    public sealed class ConcurrentImportToProjectRepositoryHelper : IConcurrentImportToProjectRepositoryHelper
    {
        /// <summary>
        /// Parent lifetime from which each path-based overload creates a nested lifetime that is
        /// disposed when the method returns.
        /// </summary>
        private readonly ILifetime _lifetime;
        private readonly ICloner _cloner;
        /// <summary>
        /// Resolves a descriptor to a read-access repository, and opens repositories by path for
        /// the path-based overloads.
        /// </summary>
        private readonly IConcurrentExternalRepositoryStorage _repositoryStorage;
        /// <summary>
        /// Used only by TryCheckForImportConflicts to walk the object graph reachable from each
        /// selected source object.
        /// </summary>
        private readonly IConcurrentRepositoryObjectReferencesTraverser _referencesTraverser;

        public ConcurrentImportToProjectRepositoryHelper(ILifetime lifetime, ICloner cloner, IConcurrentExternalRepositoryStorage repositoryStorage, IConcurrentRepositoryObjectReferencesTraverser referencesTraverser)
        {
            Guard.ThrowIf.Argument.IsNull(lifetime, nameof(lifetime));
            Guard.ThrowIf.Argument.IsNull(repositoryStorage, nameof(repositoryStorage));
            Guard.ThrowIf.Argument.IsNull(cloner, nameof(cloner));
            Guard.ThrowIf.Argument.IsNull(referencesTraverser, nameof(referencesTraverser));

            _lifetime = lifetime;
            _cloner = cloner;
            _repositoryStorage = repositoryStorage;
            _referencesTraverser = referencesTraverser;
        }

        /// <summary>
        /// Runs the selector on a repository given by path. If the path cannot be opened, output is
        /// an empty list and the result is false. The nested lifetime stays alive until the
        /// descriptor-based overload has finished.
        /// </summary>
        public bool TryGetObjectsFromRepository<T>(string repositoryPath, 
            Func<IRepositoryReadConnection, ConstantList<T>> selector,
            out ConstantList<T> output)
        {
            Guard.ThrowIf.Argument.IsNull(repositoryPath, nameof(repositoryPath));
            Guard.ThrowIf.Argument.IsNull(selector, nameof(selector));

            // Disposed at the end of this method, so anything tied to the opened repository must
            // not be used after the call returns.
            using var producerLifetime = _lifetime.CreateLifetime();

            if (!TryCreateRepository(producerLifetime, repositoryPath, out var repositoryDescriptor))
            {
                output = ConstantList<T>.Empty;
                return false;
            }

            return TryGetObjectsFromRepository(repositoryDescriptor, selector, out output);
        }

        /// <summary>
        /// Returns false with an empty list when the storage cannot resolve the descriptor.
        /// Otherwise the result is true even when the selector returns an empty list.
        /// </summary>
        public bool TryGetObjectsFromRepository<T>(ExternalReadAccessRepositoryDescriptor repositoryDescriptor,
            Func<IRepositoryReadConnection, ConstantList<T>> selector,
            out ConstantList<T> output)
        {
            Guard.ThrowIf.Argument.IsNull(repositoryDescriptor, nameof(repositoryDescriptor));
            Guard.ThrowIf.Argument.IsNull(selector, nameof(selector));

            if (!_repositoryStorage.TryGetReadAccessRepository(repositoryDescriptor, out var readRepository))
            {
                output = ConstantList<T>.Empty;
                return false;
            }

            // The selector runs while this connection is open. Its ConstantList result is already
            // built when the connection is disposed.
            using var openedRepository = readRepository.ReadConnection();
            output = selector(openedRepository);

            return true;
        }

        /// <summary>
        /// Opens the repository by path and imports the objects chosen by the selector. It returns
        /// false with an empty list if the path cannot be opened or if no object was imported.
        /// </summary>
        public bool TryImportFrom(string repositoryPath,
            Func<ICloningRepositoryReadAccess, IEnumerable<IReadOnlyRepositoryRootObject>> sourceObjectsSelector,
            ICloningRepositoryAccess destinationRepositoryAccess,
            CloningParameters cloningParameters, ImportStrategy importStrategy,
            out ConstantList<IReadOnlyRepositoryRootObject> importResult)
        {
            Guard.ThrowIf.Argument.IsNull(destinationRepositoryAccess, nameof(destinationRepositoryAccess));
            Guard.ThrowIf.Argument.IsNull(repositoryPath, nameof(repositoryPath));
            Guard.ThrowIf.Argument.IsNull(sourceObjectsSelector, nameof(sourceObjectsSelector));
            Guard.ThrowIf.Argument.IsNull(cloningParameters, nameof(cloningParameters));

            using var producerLifetime = _lifetime.CreateLifetime();

            // Short-circuit evaluation skips the import when opening fails. In either failure case
            // importResult is reset to Empty, so the caller never gets a partial list from this
            // branch.
            if (!TryCreateRepository(producerLifetime, repositoryPath, out var auxiliaryProject) || !TryImportFrom(auxiliaryProject, sourceObjectsSelector, destinationRepositoryAccess, 
                cloningParameters, importStrategy, out importResult))
            {
                importResult = ConstantList<IReadOnlyRepositoryRootObject>.Empty;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Success means at least one object was imported. A selector that yields nothing, or
        /// objects whose clone cannot be found in the clone map, produce false and an empty list,
        /// the same result as an unknown descriptor.
        /// </summary>
        private bool TryImportFrom(ExternalReadAccessRepositoryDescriptor repositoryDescriptor, Func<ICloningRepositoryReadAccess, IEnumerable<IReadOnlyRepositoryRootObject>> sourceObjectsSelector, ICloningRepositoryAccess destinationRepositoryAccess, CloningParameters cloningParameters, ImportStrategy importStrategy, out ConstantList<IReadOnlyRepositoryRootObject> importResult)
        {
            if (_repositoryStorage.TryGetReadAccessRepository(repositoryDescriptor, out var readRepository))
            {
                using var openedRepository = readRepository.ReadConnection();
                var src = openedRepository.GetCloningRepositoryReadAccess();
                // The returned sequence may be lazy. It is enumerated in the loop below while the
                // connection is still open.
                var importedObjects = sourceObjectsSelector(src);
                var importedResultBuilder = ConstantList.CreateBuilder<IReadOnlyRepositoryRootObject>();

                foreach (var importedObject in importedObjects)
                {
                    // Objects that fail to import are dropped without error, so the result can be
                    // shorter than the selection. For example, with 3 selected objects and one
                    // clone missing from the map, the result holds 2 objects.
                    if (TryImportObject(importedObject, destinationRepositoryAccess, importStrategy, cloningParameters, out var obj))
                    {
                        importedResultBuilder.Add(obj);
                    }
                }

                var resultConstantList = importedResultBuilder.MoveToConstant();
                if (resultConstantList.Any())
                {
                    importResult = resultConstantList;
                    return true;
                }
            }

            importResult = ConstantList<IReadOnlyRepositoryRootObject>.Empty;
            return false;
        }

        /// <summary>
        /// Import by path without a result. If the path cannot be opened, nothing happens and no
        /// error is raised.
        /// </summary>
        public void ImportFrom(string repositoryPath,
            Func<ICloningRepositoryReadAccess, IEnumerable<IReadOnlyRepositoryRootObject>> sourceObjectsSelector,
            ICloningRepositoryAccess destinationRepositoryAccess,
            CloningParameters cloningParameters, ImportStrategy importStrategy)
        {
            Guard.ThrowIf.Argument.IsNull(destinationRepositoryAccess, nameof(destinationRepositoryAccess));
            Guard.ThrowIf.Argument.IsNull(repositoryPath, nameof(repositoryPath));
            Guard.ThrowIf.Argument.IsNull(sourceObjectsSelector, nameof(sourceObjectsSelector));
            Guard.ThrowIf.Argument.IsNull(cloningParameters, nameof(cloningParameters));

            using var producerLifetime = _lifetime.CreateLifetime();

            if (TryCreateRepository(producerLifetime, repositoryPath, out var auxiliaryProject))
            {
                ImportFrom(auxiliaryProject, sourceObjectsSelector, destinationRepositoryAccess, cloningParameters, importStrategy);
            }
        }

        /// <summary>
        /// Same per-object logic as the Try variant, but results are discarded. An unresolvable
        /// descriptor makes this a silent no-op.
        /// </summary>
        public void ImportFrom(ExternalReadAccessRepositoryDescriptor repositoryDescriptor,
            Func<ICloningRepositoryReadAccess, IEnumerable<IReadOnlyRepositoryRootObject>> sourceObjectsSelector,
            ICloningRepositoryAccess destinationRepositoryAccess,
            CloningParameters cloningParameters, ImportStrategy importStrategy)
        {
            Guard.ThrowIf.Argument.IsNull(destinationRepositoryAccess, nameof(destinationRepositoryAccess));
            Guard.ThrowIf.Argument.IsNull(repositoryDescriptor, nameof(repositoryDescriptor));
            Guard.ThrowIf.Argument.IsNull(sourceObjectsSelector, nameof(sourceObjectsSelector));
            Guard.ThrowIf.Argument.IsNull(cloningParameters, nameof(cloningParameters));

            if (_repositoryStorage.TryGetReadAccessRepository(repositoryDescriptor, out var readRepository))
            {
                using var openedRepository = readRepository.ReadConnection();
                var src = openedRepository.GetCloningRepositoryReadAccess();
                var importedObjects = sourceObjectsSelector(src);

                foreach (var importedObject in importedObjects)
                {
                    ImportObject(importedObject, destinationRepositoryAccess, importStrategy, cloningParameters);
                }
            }
        }

        /// <summary>
        /// Returns false with roots set to default only when the descriptor cannot be resolved.
        /// Otherwise it returns true with one root for each selected product. Each root holds its
        /// conflict type, and its referenced products are nested below it.
        /// </summary>
        public bool TryCheckForImportConflicts(ExternalReadAccessRepositoryDescriptor repositoryDescriptor, Func<ICloningRepositoryReadAccess, IEnumerable<IReadOnlyRepositoryRootObject>> sourceObjectsSelector,
            IRepositoryReadAccess destinationRepositoryAccess,
            out ConstantList<ImportedObjectRelationsTreeNodeWithConflicts> roots)
        {
            Guard.ThrowIf.Argument.IsNull(repositoryDescriptor, nameof(repositoryDescriptor));
            Guard.ThrowIf.Argument.IsNull(sourceObjectsSelector, nameof(sourceObjectsSelector));
            Guard.ThrowIf.Argument.IsNull(destinationRepositoryAccess, nameof(destinationRepositoryAccess));

            if (!_repositoryStorage.TryGetReadAccessRepository(repositoryDescriptor, out var readRepository))
            {
                roots = default;
                return false;
            }

            using var openedRepository = readRepository.ReadConnection();
            var src = openedRepository.GetCloningRepositoryReadAccess();
            var importedObjects = sourceObjectsSelector(src);
            var constantListBuilder = ConstantList.CreateBuilder<ImportedObjectRelationsTreeNodeWithConflicts>();

            foreach (var sourceObject in importedObjects)
            {
                // The traversal starts with null as the additional data. Each callback gets the
                // data set by the enclosing node as parent, and the value it returns is passed on
                // to the nodes nested under it.
                _referencesTraverser.Traverse(sourceObject, null, new TraverseFlowController<ImportedObjectRelationsTreeNodeWithConflicts>((node, parent) =>
                {
                    if (node.Object == null)
                    {
                        // Nodes without an object are pruned together with everything below them.
                        return TraverseFlowControllerResultBuilder<ImportedObjectRelationsTreeNodeWithConflicts>.SkipCurrentWithNestedNodes();
                    }

                    if (node.Object is not IReadOnlyProduct)
                    {
                        // Non-product nodes pass their parent's tree node on unchanged, so a
                        // product found below them attaches to the nearest product above. For
                        // example, product A references non-product B, which references product C:
                        // C becomes a child of A.
                        return TraverseFlowControllerResultBuilder<ImportedObjectRelationsTreeNodeWithConflicts>.SetAdditionalDataToCurrentAndVisitNestedNodes(parent);
                    }

                    // CloningConflict is used when the product has no counterpart in the
                    // destination. A counterpart that is deprecated gives DeprecatedObject, and
                    // any other counterpart gives ProductWithSameName.
                    var importConflictType = ImportConflict.CloningConflict;
                    if (_cloner.TryGetTranslatedObject(destinationRepositoryAccess.GetCloningRepositoryReadAccess(), node.Object, out var obj))
                    {
                        importConflictType = obj.IsDeprecated() ? ImportConflict.DeprecatedObject : ImportConflict.ProductWithSameName;
                    }

                    ImportedObjectRelationsTreeNodeWithConflicts nodeWithConflict;
                    // A null parent can only occur at the top of the traversal, so the node must
                    // be the selected source object itself. Any other object reaching this point
                    // throws.
                    if (parent == null)
                    {
                        if (!sourceObject.Equals(node.Object))
                        {
                            throw new InvalidOperationException("Only input object can has null parent");
                        }

                        nodeWithConflict = new ImportedObjectRelationsTreeNodeWithConflicts(node.Object.Id.AsUntyped(), ((IReadOnlyProduct)node.Object).GetProductName(), importConflictType);
                        constantListBuilder.Add(nodeWithConflict);
                    }
                    else
                    {
                        nodeWithConflict = new ImportedObjectRelationsTreeNodeWithConflicts(node.Object.Id.AsUntyped(), ((IReadOnlyProduct)node.Object).GetProductName(), importConflictType);
                        parent.AddChild(nodeWithConflict);
                    }

                    // Handing the new node down makes it the parent of product nodes found below
                    // it.
                    return TraverseFlowControllerResultBuilder<ImportedObjectRelationsTreeNodeWithConflicts>.SetAdditionalDataToCurrentAndVisitNestedNodes(nodeWithConflict);
                }));
            }

            roots = constantListBuilder.MoveToConstant();
            return true;
        }

        /// <summary>
        /// Opens an existing repository by path, tied to the given lifetime. The error detail of a
        /// failed open is discarded, and the caller only sees false.
        /// </summary>
        private bool TryCreateRepository(INestedLifetime lifetime, string repositoryPath, [NotNullWhen(true)] 
            out ExternalReadAccessRepositoryDescriptor? repositoryDescriptor)
        {
            return _repositoryStorage.OpenExistingRepositoryForRead(lifetime, repositoryPath)
                .TryGetData(out repositoryDescriptor, out _);
        }

        /// <summary>
        /// ForceCloneObject always clones. SkipObjectIfExist leaves a non-deprecated counterpart in
        /// place and otherwise calls RestoreOrCloneModel with false. RestoreOrCloneObject calls
        /// RestoreOrCloneModel with true without any existence check. Any other enum value throws.
        /// </summary>
        private void ImportObject(IReadOnlyRepositoryRootObject sourceObject, 
            ICloningRepositoryAccess destinationRepositoryAccess, ImportStrategy importStrategy, 
            CloningParameters cloningParameters)
        {
            bool useTranslatedObject;
            switch (importStrategy)
            {
                case ImportStrategy.ForceCloneObject:
                    _cloner.CloneModel(destinationRepositoryAccess, sourceObject, cloningParameters);
                    return;
                case ImportStrategy.SkipObjectIfExist:
                    useTranslatedObject = true;
                    break;
                case ImportStrategy.RestoreOrCloneObject:
                    useTranslatedObject = false;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(importStrategy), importStrategy, null);
            }

            if (useTranslatedObject && ObjectAlreadyExists(destinationRepositoryAccess, sourceObject, out _))
            {
                return;
            }

            _cloner.RestoreOrCloneModel(destinationRepositoryAccess, sourceObject, !useTranslatedObject, cloningParameters);
        }

        /// <summary>
        /// Uses the same strategy rules as ImportObject, but reports the destination object. For
        /// SkipObjectIfExist this is the existing counterpart. Otherwise it is the clone looked up
        /// in the returned clone map, and the method returns false if the map has none.
        /// </summary>
        private bool TryImportObject(IReadOnlyRepositoryRootObject sourceObject,
            ICloningRepositoryAccess destinationRepositoryAccess, ImportStrategy importStrategy,
            CloningParameters cloningParameters, [NotNullWhen(true)] out IReadOnlyRepositoryRootObject? destObject)
        {
            bool useTranslatedObject;
            switch (importStrategy)
            {
                case ImportStrategy.ForceCloneObject:
                    return TryGetClone(_cloner.CloneModel(destinationRepositoryAccess, sourceObject, cloningParameters),
                        sourceObject, out destObject);

                case ImportStrategy.SkipObjectIfExist:
                    useTranslatedObject = true;
                    break;

                case ImportStrategy.RestoreOrCloneObject:
                    useTranslatedObject = false;
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(importStrategy), importStrategy, null);
            }

            if (useTranslatedObject && ObjectAlreadyExists(destinationRepositoryAccess, sourceObject, out destObject))
            {
                return true;
            }

            return TryGetClone(_cloner.RestoreOrCloneModel(destinationRepositoryAccess, sourceObject,
                    !useTranslatedObject, cloningParameters),
                sourceObject, out destObject);
        }

        /// <summary>
        /// A counterpart that is deprecated counts as missing, so SkipObjectIfExist still passes
        /// that object on to RestoreOrCloneModel.
        /// </summary>
        private bool ObjectAlreadyExists(ICloningRepositoryAccess destinationRepositoryAccess, IReadOnlyRepositoryRootObject sourceObject, [NotNullWhen(true)] out IReadOnlyRepositoryRootObject? destinationObject)
        {
            return _cloner.TryTranslateModel(destinationRepositoryAccess, sourceObject, out destinationObject)
                   && !destinationObject.IsDeprecated();
        }

        /// <summary>
        /// Looks up the read-write clone of the source object in the map and exposes it as
        /// read-only. The method returns false with null when the map has no clone for that object.
        /// </summary>
        private static bool TryGetClone(ICloneMap cloneMap, IReadOnlyRepositoryRootObject sourceObject,
            [NotNullWhen(true)] out IReadOnlyRepositoryRootObject? clone)
        {
            if (cloneMap.TryGetClone<IReadWriteRepositoryRootObject>(sourceObject, out var readWriteClone))
            {
                clone = readWriteClone.AsReadOnly();
                return true;
            }

            clone = null;
            return false;
        }
    }
}
