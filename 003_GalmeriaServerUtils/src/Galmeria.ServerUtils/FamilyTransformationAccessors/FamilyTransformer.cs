/*
 * Adds reading of a family's current transformation to FamilyTransformationSetter. The public
 * getter null-checks the family, views it through facade T and delegates to an abstract typed
 * overload.
 */
using Galmeria.ModelsRepository.PredefinedFamilies;
using Prisarix.Common.Guard;
using Prisarix.Common.ValueObjects.Common;

namespace Galmeria.ServerUtils.FamilyTransformationAccessors
{
    /// <summary>
    /// Provides basic transformation methods based on setter.
    /// </summary>
    internal abstract class FamilyTransformer<T> : FamilyTransformationSetter<T>, IFamilyTransformationGetter, IFamilyAccessor
        where T : class, IPredefinedFamilyFacade
    {
        public TransformationMatrix GetTransformationMatrix(IReadOnlyPredefinedFamily family)
        {
            Guard.ThrowIf.Argument.IsNull(family, nameof(family));

            return GetTransformationMatrix(family.AsPredefined<T>());
        }

        /// <summary>
        /// Derived classes read the matrix from the typed facade; SpaceDrawableFamilyTransformer
        /// also uses it inside its own moves.
        /// </summary>
        protected abstract TransformationMatrix GetTransformationMatrix(ReadOnlyPredefinedFamily<T> family);
    }
}
