/*
 * Computes an upper bound on an object's heap size in bytes by adding a fixed overhead to the size
 * of its contents: 48 for a reference type and 8 for a value type. Builders nest, so an object
 * holding other objects is built from their builders, and Build returns the total. Example: a
 * class holding one 8-byte struct gives 48 + (8 + 8) = 64.
 */
namespace Galmeria.ParametricModeling.FasterHeapSizeTracking;

using Prisarix.Common.Guard;

internal readonly struct HeapSizeUpperBoundBuilder
{
	private const long ManagedObjectMaxOverhead = 48;
	private const long UnmanagedObjectMaxOverhead = 8;
	private readonly long _size;

	private HeapSizeUpperBoundBuilder(long size)
	{
		// Negative sizes are rejected, so every builder holds zero or more bytes.
		ThrowIf.Argument.Negative(size, nameof(size));

		_size = size;
	}

	public long Build() => _size;

	/// <summary>
	/// The type argument only picks the struct overload through its constraint; the bound depends
	/// solely on the given size.
	/// </summary>
	public static HeapSizeUpperBoundBuilder ForValueType<T>(long internalValuesSize) where T : struct
		=> new(UnmanagedObjectMaxOverhead + internalValuesSize);

	public static HeapSizeUpperBoundBuilder ForValueType<T>(HeapSizeUpperBoundBuilder internalObject) where T : struct
		=> ForValueType<T>(internalObject._size);

	public static HeapSizeUpperBoundBuilder ForValueType<T>(HeapSizeUpperBoundBuilder internalObject1, HeapSizeUpperBoundBuilder internalObject2) where T : struct
		=> ForValueType<T>(internalObject1._size + internalObject2._size);


	public static HeapSizeUpperBoundBuilder ForValueType<T>(params HeapSizeUpperBoundBuilder[] internalObjects) where T : struct
	{
		ThrowIf.Argument.IsNull(internalObjects, nameof(internalObjects));
		return ForValueType<T>(SumSizes(internalObjects));
	}

	public static HeapSizeUpperBoundBuilder ForReferenceType<T>(long internalValuesSize) where T : class
		=> new(ManagedObjectMaxOverhead + internalValuesSize);

	public static HeapSizeUpperBoundBuilder ForReferenceType<T>(HeapSizeUpperBoundBuilder internalObject) where T : class
		=> ForReferenceType<T>(internalObject._size);

	public static HeapSizeUpperBoundBuilder ForReferenceType<T>(HeapSizeUpperBoundBuilder internalObject1, HeapSizeUpperBoundBuilder internalObject2) where T : class
		=> ForReferenceType<T>(internalObject1._size + internalObject2._size);

	public static HeapSizeUpperBoundBuilder ForReferenceType<T>(params HeapSizeUpperBoundBuilder[] internalObjects) where T : class
	{
		ThrowIf.Argument.IsNull(internalObjects, nameof(internalObjects));

		return ForReferenceType<T>(SumSizes(internalObjects));
	}

	private static long SumSizes(params HeapSizeUpperBoundBuilder[] internalObjectSizeBuilders)
	{
		var currentSize = 0L;

		foreach (var item in internalObjectSizeBuilders)
			currentSize = checked(currentSize + item._size);

		return currentSize;
	}
}
