/*
 * Holds the project folder path; GalmeriaPlugin passes an already fully qualified path.
 */
namespace Galmeria.Core.Container.ProjectScope;

internal sealed record ProjectLocation(string Directory) : IProjectLocation;
