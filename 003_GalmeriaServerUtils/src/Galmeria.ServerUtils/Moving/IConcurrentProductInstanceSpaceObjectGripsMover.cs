/*
 * Contract for applying a grip move to a single product instance, given the view the grips came
 * from, the moved grips and the transform.
 */
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.Products;
using Prisarix.Common.ValueObjects.Common;
using Prisarix.Collections.WriteProtected.Constant.List;

namespace Galmeria.ServerUtils.Moving
{
  public interface IConcurrentProductInstanceSpaceObjectGripsMover
  {
    void GripMoved(RepositoryWriteAccess repositoryAccess, ProductInstanceId instanceId,  ViewId viewId, ConstantList<InstanceGrip> grips,
      TransformationMatrix transform);
  }
}
