/*
 * Declares the operation that applies a transformation to a cloned family. It receives the source
 * family, the clone map and the family type, the last through IFamilyAccessor.
 */
using Galmeria.ModelsRepository.Cloning;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Prisarix.Common.ValueObjects.Common;

namespace Galmeria.ServerUtils.FamilyTransformationAccessors
{
	internal interface IClonedFamilyTransformationSetter: IFamilyAccessor
	{
        void TransformClonedFamily(IRepositoryReadAccess readAccess, IReadOnlyPredefinedFamily sourceFamily, IPredefinedFamily clonedFamily, TransformationMatrix transformBy, ICloneMap cloneMap);
	}
}
