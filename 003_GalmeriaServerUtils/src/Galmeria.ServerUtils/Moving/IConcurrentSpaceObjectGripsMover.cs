/*
 * Entry contract for a grip move on either a product instance or a predefined family;
 * implementations such as ConcurrentSpaceObjectGripsMover take the union of both movers'
 * parameters and dispatch on the kind of id.
 */
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.ObjectsProperties;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Galmeria.ModelsRepository.Products;
using Prisarix.Collections.WriteProtected;
using Prisarix.Common.ValueObjects.Common;
using Galmeria.ServerUtils.Moving.DependencyProviders;
using Prisarix.Collections.WriteProtected.Constant.List;

namespace Galmeria.ServerUtils.Moving
{
  public interface IConcurrentSpaceObjectGripsMover
  {
    void GripMoved(RepositoryWriteAccess repositoryAccess, ProductInstanceOrFamilyId id, 
      ViewId viewId, ConstantList<InstanceGrip> grips, TransformationMatrix transform, MovedObjectAdditionalParameters additionalParameters);
  }
}
