/*
 * Merges two concurrent traces by stretching one and then deleting the other from the work
 * product. The injected preconditions are checked first, and all of them must agree. If they do,
 * the stretch is attempted. Only a successful stretch leads to removing traceToRemove's product
 * instance. Any declining step makes the method return false without removing anything.
 */
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.Products;
using Galmeria.ModelsRepository.Views;
using System.Collections.Generic;

namespace Galmeria.ServerUtils.Trace.Merge
{
	[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
	internal sealed partial class ConcurrentTraceMerger : IConcurrentTraceMerger
    {
		private readonly IReadOnlyList<IConcurrentTraceMergePrecondition> _preconditions;

		private readonly IConcurrentTraceAdjuster _traceAdjuster;

		public ConcurrentTraceMerger(
            IReadOnlyList<IConcurrentTraceMergePrecondition> preconditions
            , IConcurrentTraceAdjuster traceAdjuster
        )
        {
	        Guard.ThrowIf.Argument.IsNull(preconditions, nameof(preconditions));
	        Guard.ThrowIf.Argument.IsNull(traceAdjuster, nameof(traceAdjuster));

	        _preconditions = preconditions;
	        _traceAdjuster = traceAdjuster;
        }

		/// <summary>
		/// Evaluates preconditions in list order and stops at the first one returning false; with
		/// an empty list every pair is considered mergeable.
		/// </summary>
		private bool CanMerge(TraceForMerge traceToStretch, TraceForMerge traceToRemove)
        {
	        foreach (var precondition in _preconditions)
	        {
		        if (!precondition.Check(traceToStretch, traceToRemove))
		        {
			        return false;
		        }
	        }

	        return true;
        }

		public bool TryStretchAndRemove(
            IProduct workProduct
            , IProductView workView
            , ConnectionForJointElement connectionPointToStretch
            , TraceInstanceDescription traceToRemoveDescription
            , TraceForMerge traceToStretch
            , TraceForMerge traceToRemove
            , RepositoryWriteAccess writeAccess
	    )
        {
	        Guard.ThrowIf.Argument.IsNull(workProduct, nameof(workProduct));
			Guard.ThrowIf.Argument.IsNull(workView, nameof(workView));
			Guard.ThrowIf.Argument.IsNull(connectionPointToStretch, nameof(connectionPointToStretch));
			Guard.ThrowIf.Argument.IsNull(traceToRemoveDescription, nameof(traceToRemoveDescription));
			Guard.ThrowIf.Argument.IsNull(traceToStretch, nameof(traceToStretch));
			Guard.ThrowIf.Argument.IsNull(traceToRemove, nameof(traceToRemove));

			// Preconditions run before any write, so a rejected pair leaves the product unchanged.
			if (!CanMerge(traceToStretch, traceToRemove))
			{
				return false;
			}

			// The stretch receives the connection point and the description of the trace being
			// removed, not traceToStretch itself.
			if (!TryStretch(workProduct, workView, connectionPointToStretch, traceToRemoveDescription, writeAccess))
			{
				return false;
			}

			// Removal comes last, so a failed stretch leaves both traces in the product.
			workProduct.RemoveProductInstance(traceToRemove.Trace);
			return true;
		}
    }
}
