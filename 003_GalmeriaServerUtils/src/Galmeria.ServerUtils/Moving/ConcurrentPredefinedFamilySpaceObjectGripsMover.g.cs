using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ServerUtils.Moving.DependencyProviders;
using Prisarix.Common.ValueObjects.Common;

namespace Galmeria.ServerUtils.Moving
{
	public interface IConcurrentPredefinedFamilySpaceObjectGripsMover
	{
		void GripMoved(RepositoryWriteAccess repositoryAccess, FamilyId familyId, TransformationMatrix transform, MovedObjectAdditionalParameters additionalParameters);
	}
}
