/*
 * Internal contract for grip handling of axis families. The TraceSegmentInterpolation property
 * lets implementations be told apart by interpolation kind. Implementations build a GripGroup for
 * an axis and shift a grip by index, either in the axis family alone or together with a graphic
 * model family.
 */
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.BasicData.Grips;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Prisarix.Common.ValueObjects.Common;

namespace Galmeria.ModelsRepository.Graph.Adjusting;

internal interface IAxisFamilyGripProvider
{
    TraceSegmentInterpolation TraceSegmentInterpolation { get; }

    GripGroup GetGripGroup(IAxis axis);

    void MoveGripAtIndexInFamilyComposition(PredefinedFamily<IAxis> axisFamily, ProductInstancePredefinedFamily<ISpaceGraphicModel> graphicModelFamily, int gripNumber, SpaceVector shift);

    void MoveGripAtIndexInFamily(PredefinedFamily<IAxis> axisFamily, int gripNumber, SpaceVector shift);
}
