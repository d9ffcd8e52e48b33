/*
 * Marks classes that the registrator collects as axis grip providers.
 */
using System;

namespace Galmeria.ModelsRepository.Graph.Adjusting
{
    [AttributeUsage(AttributeTargets.Class)]
    internal sealed class AxisFamilyGripProviderAttribute : Attribute
    {
    }
}
