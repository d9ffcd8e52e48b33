using Prisarix.Common.ValueObjects.Common;

namespace Galmeria.ModelsRepository.DataProvider;

/// <summary>
/// Profile shape stored in ConnectionPointInfo.ProfileType; its size comes from Width and Height.
/// </summary>
public enum PipeProfileType
{
    RoundSection,
    RectangularSection
}

/// <summary>
/// Точка подключения: имя, положение с осями, профиль и его размеры.
/// </summary>
public sealed record ConnectionPointInfo(
    string Name,
    TransformationMatrix Transformation,
    PipeProfileType ProfileType,
    Length Width,
    Length Height);
