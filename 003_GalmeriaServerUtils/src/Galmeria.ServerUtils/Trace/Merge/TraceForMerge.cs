/*
 * Pairs a trace instance with the system id the merge preconditions compare. The id comes either
 * from an inserted trace that already carries it or from the instance's current system selection.
 */
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.Products;

namespace Galmeria.ServerUtils.Trace.Merge
{
	public sealed class TraceForMerge
	{
		public TraceForMerge(InsertedTraceWithUnappliedParameters insertedTraceWithUnappliedParameters)
		{
			Guard.ThrowIf.Argument.IsNull(insertedTraceWithUnappliedParameters, nameof(insertedTraceWithUnappliedParameters));

			Trace = insertedTraceWithUnappliedParameters.Trace;
			SystemId = insertedTraceWithUnappliedParameters.SystemId;
		}


		public TraceForMerge(IProductInstance trace)
		{
			Guard.ThrowIf.Argument.IsNull(trace, nameof(trace));

			this.Trace = trace;
			// Instances lacking that facade get RepositoryObjectId.Empty rather than failing.
			SystemId = trace.TryGetPredefinedFacade(out ICurrentSystemSelection? currentSystemSelection)
				? currentSystemSelection.SystemId
				: RepositoryObjectId.Empty;
		}

		public IProductInstance Trace { get; }

		public RepositoryObjectId SystemId { get; }
	}
}
