namespace Galmeria.Core.Container.ProjectScope;

/// <summary>
/// Папка открытого проекта.
/// </summary>
public interface IProjectLocation
{
    string Directory { get; }
}
