/*
 * Adapts the untyped move and clone transformation interfaces to one facade type T. The public
 * entry points null-check their arguments, view the families through T with AsPredefined, and hand
 * them to abstract typed overloads that derived transformers implement. The class keeps no state,
 * so each call stands on its own.
 */
using Galmeria.ModelsRepository.Cloning;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.Families;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Galmeria.ServerUtils.Moving.DependencyProviders;
using Prisarix.Common.Guard;
using Prisarix.Common.ValueObjects.Common;

namespace Galmeria.ServerUtils.FamilyTransformationAccessors
{
    /// <summary>
    /// Provides access to move objects
    /// </summary>
    /// <typeparam name="T">Type of facade of family to transform.</typeparam>
    internal abstract class FamilyTransformationSetter<T> : IMovedFamilyTransformationSetter, IFamilyAccessor, IClonedFamilyTransformationSetter
        where T : class, IPredefinedFamilyFacade
    {
        /// <summary>
        /// Exposes the facade type T that this setter's typed overloads receive.
        /// </summary>
        public Type BaseSupportingFamilyType => typeof(T);

        /// <summary>
        /// Entry point used after a family is cloned: sourceFamily is passed on read-only, and only
        /// clonedFamily is handed over as editable.
        /// </summary>
        public void TransformClonedFamily(IRepositoryReadAccess readAccess,
            IReadOnlyPredefinedFamily sourceFamily, IPredefinedFamily clonedFamily, TransformationMatrix transformBy, ICloneMap cloneMap)
        {
            // Rejects any null argument before the casts below, so the typed override receives
            // non-null arguments when it is reached through this method.
            Guard.ThrowIf.Argument
                .IsNull(readAccess, nameof(readAccess))
                .IsNull(sourceFamily, nameof(sourceFamily))
                .IsNull(clonedFamily, nameof(clonedFamily))
                .IsNull(transformBy, nameof(transformBy))
                .IsNull(cloneMap, nameof(cloneMap));

            // Both families are viewed through the same facade type T before the typed overload is
            // called.
            TransformClonedFamily(readAccess, sourceFamily.AsPredefined<T>(), clonedFamily.AsPredefined<T>(), transformBy, cloneMap);
        }

        /// <summary>
        ///  Transforms family by a transformation matrix
        /// </summary>
        /// <param name="family">Family to transform</param>
        /// <exception cref="ArgumentNullException"></exception>
        public void TransformBy(IPredefinedFamily family, MovedObjectAdditionalParameters additionalParameters, IRepositoryReadAccess readAccess,
            TransformationMatrix transformationMatrix)
        {
            Guard.ThrowIf.Argument
                .IsNull(transformationMatrix, nameof(transformationMatrix))
                .IsNull(readAccess, nameof(readAccess))
                .IsNull(additionalParameters, nameof(additionalParameters))
                .IsNull(family, nameof(family));

            // Unlike the cloning path, the typed move overload receives no source family; the move
            // edits the given family in place.
            TransformBy(family.AsPredefined<T>(), additionalParameters, readAccess, transformationMatrix);
        }

        /// <summary>
        /// Implemented once per facade type. The family arrives already viewed as T, and the
        /// arguments have already been null-checked by the public overload.
        /// </summary>
        protected abstract void TransformBy(PredefinedFamily<T> family, MovedObjectAdditionalParameters additionalParameters, IRepositoryReadAccess readAccess,
            TransformationMatrix transformationMatrix);

        /// <summary>
        /// The derived class decides here how, or whether, the clone's transformation changes. It
        /// receives the read-only source and the editable clone.
        /// </summary>
        protected abstract void TransformClonedFamily(IRepositoryReadAccess readAccess, ReadOnlyPredefinedFamily<T> sourceFamily, PredefinedFamily<T> clonedFamily,
            TransformationMatrix transformBy, ICloneMap cloneMap);
    }
}
