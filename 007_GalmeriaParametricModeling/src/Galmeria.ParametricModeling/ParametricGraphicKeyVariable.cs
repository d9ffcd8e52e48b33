/*
 * Holds one name–value string pair of a key's variables.
 */
namespace Galmeria.ParametricModeling;

internal record struct ParametricGraphicKeyVariable(string Name, string Value);
