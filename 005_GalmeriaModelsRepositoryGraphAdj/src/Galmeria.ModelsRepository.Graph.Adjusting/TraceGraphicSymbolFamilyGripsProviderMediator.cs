/*
 * Sends grip requests for trace graphic symbols to the ITraceGraphicSymbolFamilyGripProvider that
 * matches the interpolation of the symbol's axis. The axis is found by loading the product
 * instance named by the symbol's HiddenObjectId and asking it for an IAxis facade. If either step
 * fails, reading grips yields an empty group and moving does nothing. Reading opens its own
 * repository connection, while moving uses the read access the caller supplies.
 */
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.BasicData.Grips;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.Connection.Abstractions.RepositoryEntities;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Galmeria.ModelsRepository.Relations;
using Prisarix.Common.ValueObjects.Common;
using System.Diagnostics.CodeAnalysis;

namespace Galmeria.ModelsRepository.Graph.Adjusting;

[GripPointProvider]
internal sealed class TraceGraphicSymbolFamilyGripsProviderMediator : GripPointProvider<ITraceGraphicSymbol>
{
    /// <summary>
    /// This map is built once in the constructor and only read afterwards, and lookups use the
    /// axis's interpolation value as the key.
    /// </summary>
    private readonly IReadOnlyDictionary<TraceSegmentInterpolation, ITraceGraphicSymbolFamilyGripProvider> _traceGraphicSymbolFamilyGripProviders;
    private readonly IConcurrentRepository _repository;

    public TraceGraphicSymbolFamilyGripsProviderMediator(IReadOnlyList<ITraceGraphicSymbolFamilyGripProvider> traceGraphicSymbolFamilyGripProviders, IConcurrentRepository repository)
    {
        Guard.ThrowIf.Argument.IsNull(traceGraphicSymbolFamilyGripProviders);
        Guard.ThrowIf.Argument.IsNull(repository);

        _repository = repository;
        // ToDictionary throws if two providers report the same interpolation. A later lookup
        // throws if an axis uses an interpolation that no provider covers.
        _traceGraphicSymbolFamilyGripProviders = traceGraphicSymbolFamilyGripProviders.ToDictionary(a => a.TraceSegmentInterpolation);
    }

    protected override GripGroup GetGripGroup(ITraceGraphicSymbol traceGraphicSymbol, out IReadOnlyList<FamilyId>? dependencies)
    {
        Guard.ThrowIf.Argument.IsNull(traceGraphicSymbol);

        // This override gets no read access from its caller, so it opens one here. The using
        // declaration disposes the connection when the method returns, after the provider call has
        // finished.
        using var readAccess = _repository.ReadConnection(parallel: true);

        if (!TryGetAxisFamily(readAccess, traceGraphicSymbol.HiddenObjectId, out var axisFamilyFacade))
        {
            dependencies = null;

            // When no axis is found, the result is an empty grip group with no dependencies.
            return new(Array.Empty<Position3D>());
        }

        var axisGripProvider = _traceGraphicSymbolFamilyGripProviders[axisFamilyFacade.TraceSegmentInterpolation];

        // The axis family's id is the only reported dependency, because the grips are computed
        // from that axis.
        dependencies = new[] { axisFamilyFacade.FamilyId };
        return axisGripProvider.GetGripGroup(axisFamilyFacade, traceGraphicSymbol);
    }

    protected override void MoveGripAtIndexInFamilyComposition(IRepositoryReadAccess readAccess, PredefinedFamily<ITraceGraphicSymbol> traceGraphicSymbolFamily, ProductInstancePredefinedFamily<ISpaceGraphicModel> graphicModelFamily, int gripNumber, SpaceVector shift)
    {
        Guard.ThrowIf.Argument.IsNull(readAccess);

        // The graphic model family is not used, so moving within a composition behaves exactly
        // like a plain family move.
        MoveGripAtIndexInFamily(readAccess, traceGraphicSymbolFamily, gripNumber, shift);
    }

    protected override void MoveGripAtIndexInFamily(IRepositoryReadAccess readAccess, PredefinedFamily<ITraceGraphicSymbol> traceGraphicSymbolFamily, int gripNumber, SpaceVector shift)
    {
        Guard.ThrowIf.Argument.IsNull(readAccess);

        var hiddenObjectId = traceGraphicSymbolFamily.Facade().HiddenObjectId;

        // When the hidden object is missing or has no axis facade, the move is silently skipped.
        if (!TryGetAxisFamily(readAccess, hiddenObjectId, out IAxis? axis))
        {
            return;
        }

        var gripProvider = _traceGraphicSymbolFamilyGripProviders[axis.TraceSegmentInterpolation];

        gripProvider.MoveGripAtIndexInFamily(axis, traceGraphicSymbolFamily, readAccess, gripNumber, shift);
    }

    /// <summary>
    /// Both lookups must succeed for a true result. On failure the out value is set to default,
    /// which MaybeNullWhen(false) permits.
    /// </summary>
    private static bool TryGetAxisFamily(IRepositoryReadAccess readAccess, ProductInstanceId hiddenObjectId, [MaybeNullWhen(false)] out IAxis axis)
    {
        if (readAccess.TryGetProductInstance(hiddenObjectId, out var hiddenObject) &&
            hiddenObject.TryGetPredefinedFacade(out axis))
        {
            return true;
        }

        axis = default;
        return false;
    }
}
