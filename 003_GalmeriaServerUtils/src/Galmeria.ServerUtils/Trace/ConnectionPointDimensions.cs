/*
 * Pairs a width and a height as lengths, compared by value.
 */
using Prisarix.Common.ValueObjects.Common;

namespace Galmeria.ServerUtils.Trace
{
    public readonly record struct ConnectionPointDimensions(Length Width, Length Height);
}
