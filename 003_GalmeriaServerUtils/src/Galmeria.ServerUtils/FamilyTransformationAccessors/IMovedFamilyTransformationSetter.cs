/*
 * Declares transforming a moved family by a matrix using additional moved-object parameters and
 * read access. The supported family type comes from IFamilyAccessor.
 */
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Galmeria.ServerUtils.Moving.DependencyProviders;
using Prisarix.Common.ValueObjects.Common;

namespace Galmeria.ServerUtils.FamilyTransformationAccessors
{
	internal interface IMovedFamilyTransformationSetter: IFamilyAccessor
	{
		void TransformBy(IPredefinedFamily family, MovedObjectAdditionalParameters additionalParameters, IRepositoryReadAccess readAccess, TransformationMatrix transformationMatrix);
	}
}
