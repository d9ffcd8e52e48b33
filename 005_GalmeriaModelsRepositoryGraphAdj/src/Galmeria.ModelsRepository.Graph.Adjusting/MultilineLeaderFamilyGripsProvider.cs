/*
 * Grip provider for multiline leaders, found by the registrator through
 * GripPointProviderAttribute. All grip reading and moving is inherited from the leader base class,
 * which receives both dependencies from this constructor.
 */
using Galmeria.ModelsRepository.BasicData.Leaders;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.LeadersTransformation;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Prisarix.Common.Guard;
using Prisarix.Common.ValueObjects.Common;

namespace Galmeria.ModelsRepository.Graph.Adjusting;

[GripPointProvider]
internal sealed class MultilineLeaderFamilyGripsProvider : LeaderFamilyGripProviderBase<IMultilineLeader>
{
    public MultilineLeaderFamilyGripsProvider(IConcurrentLeaderTransformer leaderTransformer,
        IConcurrentRepository repository) : base(leaderTransformer, repository)
    {
        Guard.ThrowIf.Argument.IsNull(repository, nameof(repository));
        Guard.ThrowIf.Argument.IsNull(leaderTransformer, nameof(leaderTransformer));
    }
}
