using Prisarix.Common.InternationalSystemOfUnits;

namespace Prisarix.Common.ValueObjects.Common;

/// <summary>
/// Точка в пространстве модели.
/// </summary>
public readonly record struct Position3D(Meter X, Meter Y, Meter Z);
