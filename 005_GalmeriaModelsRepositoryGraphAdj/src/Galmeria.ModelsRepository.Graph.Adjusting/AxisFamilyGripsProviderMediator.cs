/*
 * Routes grip queries and grip moves for axis families to one axis grip provider, chosen by the
 * axis's trace segment interpolation. The constructor indexes the injected providers by the
 * interpolation each one handles. Every override then reads the axis, either from its argument or
 * through the family facade, and forwards the call to the matching provider. The grip group and
 * the move logic are therefore defined per interpolation kind, not here.
 */
using System.Collections.Generic;
using System.Linq;
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.BasicData.Grips;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.PredefinedFamilies;

namespace Galmeria.ModelsRepository.Graph.Adjusting
{
    [GripPointProvider]
    internal sealed class AxisFamilyGripsProviderMediator : GripPointProvider<IAxis>
    {
        private readonly IReadOnlyDictionary<TraceSegmentInterpolation, IAxisFamilyGripProvider> _axisFamilyGripProviders;

        public AxisFamilyGripsProviderMediator(IReadOnlyList<IAxisFamilyGripProvider> axisFamilyGripProviders)
        {
            Guard.ThrowIf.Argument.IsNull(axisFamilyGripProviders, nameof(axisFamilyGripProviders));
            
            // ToDictionary throws if two providers report the same interpolation, so each
            // interpolation kind can have only one provider.
            _axisFamilyGripProviders = axisFamilyGripProviders.ToDictionary(a => a.TraceSegmentInterpolation);
        }

        protected override GripGroup GetGripGroup(IAxis axis, out IReadOnlyList<DataProvider.FamilyId>? dependencies)
        {
            Guard.ThrowIf.Argument.IsNull(axis, nameof(axis));

            dependencies = null;
            // The dictionary indexer throws KeyNotFoundException when no provider handles the
            // axis's interpolation. dependencies is always set to null here, so no other families
            // are reported for an axis grip group.
            return _axisFamilyGripProviders[axis.TraceSegmentInterpolation].GetGripGroup(axis);
        }

        protected override void MoveGripAtIndexInFamilyComposition(IRepositoryReadAccess readAccess,
                                                                   PredefinedFamily<IAxis> axisFamily,
                                                                   ProductInstancePredefinedFamily<ISpaceGraphicModel> graphicModelFamily,
                                                                   int gripNumber,
                                                                   Prisarix.Common.ValueObjects.Common.SpaceVector shift)
        {
            // The facade is read only to choose the provider by interpolation; the family itself
            // is what gets passed on and moved.
            var axis = axisFamily.Facade();
            
            _axisFamilyGripProviders[axis.TraceSegmentInterpolation]
                .MoveGripAtIndexInFamilyComposition(axisFamily, graphicModelFamily, gripNumber, shift);
        }

        protected override void MoveGripAtIndexInFamily(IRepositoryReadAccess readAccess,
                                                        PredefinedFamily<IAxis> axisFamily,
                                                        int gripNumber,
                                                        Prisarix.Common.ValueObjects.Common.SpaceVector shift)
        {
            var axis = axisFamily.Facade();

            // Same dispatch as the composition move, but without an owning graphic model family,
            // so the chosen provider moves the grip in the family's own space.
            _axisFamilyGripProviders[axis.TraceSegmentInterpolation]
                .MoveGripAtIndexInFamily(axisFamily, gripNumber, shift);
        }
    }
}
