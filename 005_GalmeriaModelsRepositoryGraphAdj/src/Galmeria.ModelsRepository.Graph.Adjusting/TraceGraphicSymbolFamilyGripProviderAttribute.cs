namespace Galmeria.ModelsRepository.Graph.Adjusting
{
    /// <summary>
    /// Specifies that in the current assembly is implemented the provision of grip points registrations,
    /// that is, it assumed that through this API the assembly which is consuming repository can customize and generate
    /// additional tools for working with graph in interactive mode using grip points. (<see cref="IGripPointProvider"/>).
    /// </summary>
    /// <seealso cref="IGripPointProvider"/>
    [System.AttributeUsage(System.AttributeTargets.Class)]
    internal sealed class TraceGraphicSymbolFamilyGripProviderAttribute : System.Attribute
    {
    }

}
