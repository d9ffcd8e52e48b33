/*
 * A merge precondition that lets two traces merge only when their underlying product instances
 * point to the same product.
 */
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;

namespace Galmeria.ServerUtils.Trace.Merge
{
	[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
	internal sealed class ConcurrentSameProductsPrecondition : IConcurrentTraceMergePrecondition
	{
		public bool Check(TraceForMerge traceToStretch, TraceForMerge traceToRemove)
		{
			Guard.ThrowIf.Argument.IsNull(traceToStretch, nameof(traceToStretch));
			Guard.ThrowIf.Argument.IsNull(traceToRemove, nameof(traceToRemove));

			// Only the product ids are compared, so two distinct product objects with equal ids
			// still pass.
			return traceToStretch.Trace.Product.ProductId == traceToRemove.Trace.Product.ProductId;
		}
	}
}
