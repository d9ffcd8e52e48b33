/*
 * Holds the name of the cache directory for parametric graphics.
 */
namespace Galmeria.CadPlatform.ParametricModeling;

public static class ParametricGraphicConstants
{
    public const string CacheDirectoryName = "ParametricGraphic";
}
