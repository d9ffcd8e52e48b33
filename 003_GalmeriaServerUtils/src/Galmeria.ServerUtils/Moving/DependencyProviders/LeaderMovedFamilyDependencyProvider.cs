/*
 * Base for moved-family dependency providers of leaders. It takes IdOfBoundProductInstance as the
 * product instance the leader is bound to. All other dependency handling comes from
 * MovedFamilyWithBoundInstanceDependencyProvider.
 */
using Galmeria.ModelsRepository.BasicData.Leaders;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.SpaceModel;
using Prisarix.Common;

namespace Galmeria.ServerUtils.Moving.DependencyProviders
{
    internal abstract class LeaderMovedFamilyDependencyProvider<T> : MovedFamilyWithBoundInstanceDependencyProvider<T>
        where T : class, ILeaderBase
    {
        protected LeaderMovedFamilyDependencyProvider(IConcurrentProductInstanceTransformationProvider instanceTransformationProvider) : base(
            instanceTransformationProvider)
        {
            Guard.ThrowIf.Argument.IsNull(instanceTransformationProvider, nameof(instanceTransformationProvider));
        }

        protected override bool TryGetBoundProductInstanceId(T facade, out ProductInstanceId productInstanceId)
        {
            Guard.ThrowIf.Argument.IsNull(facade, nameof(facade));

            // ProductInstanceId.Empty means the leader has no bound instance. The method then
            // returns false with a default id; any other id is returned with true.
            var id = facade.IdOfBoundProductInstance;

            if (id == ProductInstanceId.Empty)
            {
                productInstanceId = new ProductInstanceId();

                return false;
            }
            else
            {
                productInstanceId = id;

                return true;
            }
        }
    }
}
