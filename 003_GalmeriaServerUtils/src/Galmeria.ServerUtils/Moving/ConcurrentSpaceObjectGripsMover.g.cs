using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ServerUtils.Moving.DependencyProviders;
using Prisarix.Collections.WriteProtected.Constant.List;
using Prisarix.Common.ValueObjects.Common;

namespace Galmeria.ServerUtils.Moving
{
	public interface IConcurrentSpaceObjectGripsMover
	{
		void GripMoved(RepositoryWriteAccess repositoryAccess, ProductInstanceOrFamilyId id, ViewId viewId, ConstantList<InstanceGrip> grips, TransformationMatrix transform, MovedObjectAdditionalParameters additionalParameters);
	}
}
