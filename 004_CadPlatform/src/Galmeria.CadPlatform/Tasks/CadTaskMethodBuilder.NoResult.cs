/*
 * Adds a private value type with no members to the partial builder class; it is visible only
 * inside that class.
 */
namespace Galmeria.CadPlatform.Tasks;

public sealed partial class CadTaskMethodBuilder
{
    private readonly struct CadTaskNoResult;
}
