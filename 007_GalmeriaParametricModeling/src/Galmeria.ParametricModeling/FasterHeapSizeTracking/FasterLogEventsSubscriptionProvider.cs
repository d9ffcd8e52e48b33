/*
 * Adapts a FASTER LogAccessor so the size manager can subscribe to evictions: the observer
 * receives scan iterators over records leaving memory, and disposing the returned object ends the
 * subscription.
 */
namespace Galmeria.ParametricModeling.FasterHeapSizeTracking;

using System;
using FASTER.core;
using Prisarix.Common.Guard;

internal sealed class FasterLogEventsSubscriptionProvider<TKey, TValue> :
	IFasterLogEventsSubscriptionProvider<TKey, TValue>
{
	private readonly LogAccessor<TKey, TValue> _logAccessor;

	public FasterLogEventsSubscriptionProvider(LogAccessor<TKey, TValue> logAccessor)
	{
		ThrowIf.Argument.IsNull(logAccessor, nameof(logAccessor));
		this._logAccessor = logAccessor;
	}

	public IDisposable SubscribeEvictions(IObserver<IFasterScanIterator<TKey, TValue>> evictionObserver)
	{
		ThrowIf.Argument.IsNull(evictionObserver, nameof(evictionObserver));
		return _logAccessor.SubscribeEvictions(evictionObserver);
	}
}
