using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Galmeria.ServerUtils.Moving.DependencyProviders;
using Prisarix.Common.ValueObjects.Common;

namespace Galmeria.ServerUtils.Moving
{
	public interface IConcurrentPredefinedFamilyTransformer
	{
		TransformationMatrix GetTransformationMatrix(IReadOnlyPredefinedFamily family);
		void TransformBy(IPredefinedFamily family, MovedObjectAdditionalParameters additionalParameters, IRepositoryReadAccess readAccess, TransformationMatrix transformationMatrix);
	}
}
