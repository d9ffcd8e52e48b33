/*
 * Contract for applying a grip move to a predefined family identified by id; unlike the
 * product-instance variant it takes no view or grips, only the transform and the additional move
 * parameters.
 */
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.ObjectsProperties;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Prisarix.Common.Extensions;
using Prisarix.Common.ValueObjects.Common;
using Galmeria.ServerUtils.Moving.DependencyProviders;

namespace Galmeria.ServerUtils.Moving
{
  public interface IConcurrentPredefinedFamilySpaceObjectGripsMover
  {
    void GripMoved(RepositoryWriteAccess repositoryAccess, FamilyId familyId, TransformationMatrix transform, MovedObjectAdditionalParameters additionalParameters);
  }
}
