using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.DataProvider;

namespace Galmeria.ServerUtils.ProgramRepository.Families;

/// <summary>
/// Pairs a family description's instance id with its facade data, compared by value.
/// </summary>
public readonly record struct ProgramFamilyData(InstanceId FamilyDescriptionId, IFamilyFacadeData Data);
