namespace Galmeria.ModelsRepository.Graph.Adjusting
{
    /// <summary>
    /// Specifies that the provision of grip point registrations is implemented in the current assembly.
    /// It is assumed that through this API, the assembly consuming the repository can customize and generate additional
    /// tools for working with the graph in interactive mode using grip points (<see cref="IGripPointProvider"/>).
    /// </summary>
    /// <seealso cref="IGripPointProvider"/>
    [System.AttributeUsage(System.AttributeTargets.Class)]
    public sealed class GripPointProviderAttribute : System.Attribute { }
}
