using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Prisarix.Collections.WriteProtected.Constant.List;
using Prisarix.Common.ValueObjects.Common;

namespace Galmeria.ServerUtils.Moving
{
	public interface IConcurrentProductInstanceSpaceObjectGripsMover
	{
		void GripMoved(RepositoryWriteAccess repositoryAccess, ProductInstanceId instanceId, ViewId viewId, ConstantList<InstanceGrip> grips ,TransformationMatrix transform);
	}
}
