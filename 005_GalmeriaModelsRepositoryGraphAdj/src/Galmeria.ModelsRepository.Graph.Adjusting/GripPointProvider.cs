using Galmeria.ModelsRepository.BasicData.Grips;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.Families;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Prisarix.Common.ValueObjects.Common;
using System.Collections.Generic;

namespace Galmeria.ModelsRepository.Graph.Adjusting
{
    /// <inheritdoc cref="IGripPointProvider" />
    /// <typeparam name="T">Facade type</typeparam>
    public abstract class GripPointProvider<T> : IGripPointProvider where T: class, IPredefinedFamilyFacade

    {
        /// <inheritdoc />
        public System.Type FamilyFacadeType => typeof(T);

        /// <inheritdoc />
        public GripGroup GetGripGroup(IReadOnlyPredefinedFamily family, out IReadOnlyList<FamilyId> dependencies)
        {
            // Only the family is checked here; assigning dependencies is left entirely to the
            // override.
            Guard.ThrowIf.Argument.IsNull(family, nameof(family));
            // As<T> narrows the family to its facade before the override sees it.
            return GetGripGroup(family.As<T>(), out dependencies);
        }

        /// <inheritdoc />
        public void MoveGripAtIndexInFamilyComposition(IRepositoryReadAccess readAccess, IPredefinedFamily family, ProductInstancePredefinedFamily<ISpaceGraphicModel> graphicModel, int gripNumber, SpaceVector shift)
        {
            Guard.ThrowIf.Argument.IsNull(family, nameof(family));
            Guard.ThrowIf.Argument.IsNull(readAccess, nameof(readAccess));
            // Null checks run before AsPredefined<T>, so a missing argument is reported by name.
            // graphicModel, gripNumber and shift pass through unchecked.
            MoveGripAtIndexInFamilyComposition(readAccess, family.AsPredefined<T>(), graphicModel, gripNumber, shift);
        }

        /// <inheritdoc />
        public void MoveGripAtIndexInFamily(IRepositoryReadAccess readAccess, IPredefinedFamily family, int gripNumber, SpaceVector shift)
        {
            Guard.ThrowIf.Argument.IsNull(readAccess, nameof(readAccess));
            Guard.ThrowIf.Argument.IsNull(family, nameof(family));    
            // Same check-then-narrow order as the composition overload, without a graphic model.
            MoveGripAtIndexInFamily(readAccess, family.AsPredefined<T>(), gripNumber, shift);

        }

        /// <summary>
        /// Moves the grip at the specified index in the provided family to a new position defined by a shift vector.
        /// </summary>
        /// <param name="readAccess">The read access to the repository.</param>
        /// <param name="family">The family of type T whose grip is to be moved.</param>
        /// <param name="gripNumber">The index of the grip to be moved.</param>
        /// <param name="shift">The vector defining the new position for the grip.</param>
        protected abstract void MoveGripAtIndexInFamily(IRepositoryReadAccess readAccess, PredefinedFamily<T> family, int gripNumber, SpaceVector shift);

        /// <summary>
        /// Retrieves the grip group and any dependencies for the specified facade.
        /// </summary>
        /// <param name="facade">The facade of type T to be processed.</param>
        /// <param name="dependencies">A list of family IDs that the facade depends on.</param>
        /// <returns>The grip group associated with the specified facade.</returns>
        protected abstract GripGroup GetGripGroup(T facade, out IReadOnlyList<FamilyId> dependencies);

        /// <summary>
        /// Moves the grip at the specified index in the provided family composition to a new position defined by a shift vector.
        /// </summary>
        /// <param name="readAccess">The read access to the repository.</param>
        /// <param name="facade">The family of type T whose grip is to be moved.</param>
        /// <param name="graphicModel">The graphic model associated with the family.</param>
        /// <param name="gripNumber">The index of the grip to be moved.</param>
        /// <param name="shift">The vector defining the new position for the grip.</param>
        protected abstract void MoveGripAtIndexInFamilyComposition(IRepositoryReadAccess readAccess, PredefinedFamily<T> facade, ProductInstancePredefinedFamily<ISpaceGraphicModel> graphicModel, int gripNumber, SpaceVector shift);
    }
}
