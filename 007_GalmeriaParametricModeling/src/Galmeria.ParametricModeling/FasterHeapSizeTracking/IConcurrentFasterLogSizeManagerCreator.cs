/*
 * Contract for building a size manager from log operations, an eviction-subscription source and a
 * size tracker. Keys and values must report their own byte size.
 */
namespace Galmeria.ParametricModeling.FasterHeapSizeTracking;

internal interface IConcurrentFasterLogSizeManagerCreator<TKey, TValue>
where TKey : ISizeTrackable
where TValue : ISizeTrackable
{
	IFasterLogSizeManager Create(
		IFasterLogExtendedOperations logExtendedOperations,
		IFasterLogEventsSubscriptionProvider<TKey, TValue> logEventsSubscriptionProvider,
		ISizeTracker heapSizeTracker);
}
