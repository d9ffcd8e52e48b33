/*
 * Declares reading a transformation matrix from a predefined family; the supported family type
 * comes from IFamilyAccessor.
 */
using Galmeria.ModelsRepository.PredefinedFamilies;
using Prisarix.Common.ValueObjects.Common;

namespace Galmeria.ServerUtils.FamilyTransformationAccessors
{
	internal interface IFamilyTransformationGetter: IFamilyAccessor
	{
		TransformationMatrix GetTransformationMatrix(IReadOnlyPredefinedFamily family);
	}
}
