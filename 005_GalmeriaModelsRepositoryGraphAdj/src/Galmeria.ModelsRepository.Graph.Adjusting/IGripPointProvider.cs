/*
 * Public contract for reading and moving the grip points of a predefined family. FamilyFacadeType
 * names the facade type a provider handles. GetGripGroup also reports, through its out list, the
 * families the group depends on, or null. The two move methods shift the grip at gripNumber by
 * shift, with or without an accompanying graphic model family.
 */
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.BasicData.Grips;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Prisarix.Common.ValueObjects.Common;

namespace Galmeria.ModelsRepository.Graph.Adjusting;

/// <summary>
/// Предоставляет доступ к "способу" представления объекта в фигурных точках.
/// </summary>

public interface IGripPointProvider
{
    Type FamilyFacadeType { get; }

    GripGroup GetGripGroup(IReadOnlyPredefinedFamily family, out IReadOnlyList<FamilyId>? dependencies);

    void MoveGripAtIndexInFamilyComposition(IRepositoryReadAccess readAccess, IPredefinedFamily family, ProductInstancePredefinedFamily<ISpaceGraphicModel> graphicModel, int gripNumber, SpaceVector shift);

    void MoveGripAtIndexInFamily(IRepositoryReadAccess readAccess, IPredefinedFamily family, int gripNumber, SpaceVector shift);
}
