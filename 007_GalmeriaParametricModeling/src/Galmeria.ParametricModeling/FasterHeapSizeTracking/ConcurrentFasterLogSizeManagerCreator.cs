/*
 * Builds a size manager for one FASTER log. It wraps the log operations in a FasterLogPagesManager
 * and passes that, the eviction subscription provider, the shared exception logger and the size
 * tracker to a new FasterLogSizeManager. The container keeps one creator per matching project
 * lifetime scope, so every manager created in that scope posts errors to the same exception
 * logger.
 */
namespace Galmeria.ParametricModeling.FasterHeapSizeTracking;

using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.Infrastructure.Model.Exceptions;
using Prisarix.Common.Guard;

[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
internal sealed class ConcurrentFasterLogSizeManagerCreator<TKey, TValue> : IConcurrentFasterLogSizeManagerCreator<TKey, TValue>
where TKey : ISizeTrackable
where TValue : ISizeTrackable
{
	private readonly IConcurrentExceptionLogger _exceptionLogger;

	public ConcurrentFasterLogSizeManagerCreator(IConcurrentExceptionLogger exceptionLogger)
	{
		ThrowIf.Argument.IsNull(exceptionLogger, nameof(exceptionLogger));

		_exceptionLogger = exceptionLogger;
	}

	public IFasterLogSizeManager Create(
		IFasterLogExtendedOperations logExtendedOperations,
		IFasterLogEventsSubscriptionProvider<TKey, TValue> logEventsSubscriptionProvider,
		ISizeTracker heapSizeTracker)
	{
		ThrowIf.Argument.IsNull(logEventsSubscriptionProvider, nameof(logEventsSubscriptionProvider));
		ThrowIf.Argument.IsNull(logExtendedOperations, nameof(logExtendedOperations));
		ThrowIf.Argument.IsNull(heapSizeTracker, nameof(heapSizeTracker));

		// The pages manager is created per call, so each size manager drives only its own log.
		var logPagesManager = new FasterLogPagesManager<TKey, TValue>(logExtendedOperations);
		return new FasterLogSizeManager<TKey, TValue>(
			logPagesManager,
			logEventsSubscriptionProvider,
			_exceptionLogger,
			heapSizeTracker);
	}
}
