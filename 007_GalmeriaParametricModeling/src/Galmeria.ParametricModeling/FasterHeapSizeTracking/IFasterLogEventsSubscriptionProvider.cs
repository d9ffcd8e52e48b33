/*
 * Contract that subscribes an observer to FASTER scan iterators and returns a disposable handle.
 */
namespace Galmeria.ParametricModeling.FasterHeapSizeTracking;

using FASTER.core;

internal interface IFasterLogEventsSubscriptionProvider<TKey, TValue>
{
	IDisposable SubscribeEvictions(IObserver<IFasterScanIterator<TKey, TValue>> evictionObserver);
}
