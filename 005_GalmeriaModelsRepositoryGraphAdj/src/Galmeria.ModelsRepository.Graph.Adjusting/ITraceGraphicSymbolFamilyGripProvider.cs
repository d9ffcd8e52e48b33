/*
 * Internal contract for grip handling of trace graphic symbols relative to their axis. The
 * mediator keys implementations by TraceSegmentInterpolation, so two implementations with the same
 * value make its constructor throw.
 */
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.BasicData.Grips;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Prisarix.Common.ValueObjects.Common;

namespace Galmeria.ModelsRepository.Graph.Adjusting;

internal interface ITraceGraphicSymbolFamilyGripProvider
{
    TraceSegmentInterpolation TraceSegmentInterpolation { get; }

    GripGroup GetGripGroup(IAxis axis, ITraceGraphicSymbol trace);

    void MoveGripAtIndexInFamily(IAxis axis, PredefinedFamily<ITraceGraphicSymbol> graphicSymbolFamily, IRepositoryReadAccess readAccess, int gripNumber, SpaceVector shift);
}
