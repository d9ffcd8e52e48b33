/*
 * Groups a trace instance with a repository system id in one immutable, value-compared record.
 */
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.Products;

namespace Galmeria.ServerUtils.Trace
{
    public sealed record InsertedTraceWithUnappliedParameters(
        IProductInstance Trace, RepositoryObjectId SystemId)
    {
    }
}
