/*
 * Supplies heap-size bounds for several model value types. Byte arrays and strings are sized from
 * their actual content. Area, TransformationMatrix, PipeProfileType and Length have fixed bounds
 * computed once into a constant dictionary when the class is initialized.
 */
namespace Galmeria.ParametricModeling.FasterHeapSizeTracking;

using System;
using System.Text;
using Galmeria.ModelsRepository.DataProvider;
using Prisarix.Collections.WriteProtected.Constant.Dictionary;
using Prisarix.Common.Guard;
using Prisarix.Common.ValueObjects.Common;

using Length = Prisarix.Common.ValueObjects.Common.Length;

internal static class HeapSizeUpperBoundBuilderHelper
{
	private static readonly ConstantDictionary<Type, HeapSizeUpperBoundBuilder> SizeCache = InitSizeCache();

	internal static HeapSizeUpperBoundBuilder ByteArraySizeBuilder(byte[] arr)
	{
		ThrowIf.Argument.IsNull(arr, nameof(arr));
		// A 100-byte array gives 48 + 100 = 148.
		return HeapSizeUpperBoundBuilder.ForReferenceType<byte[]>(arr.Length);
	}

	internal static HeapSizeUpperBoundBuilder StringSizeBuilder(string str)
	{
		ThrowIf.Argument.IsNull(str, nameof(str));
		// Encoding.Unicode counts UTF-16 bytes, two per character outside surrogate pairs, so a
		// 10-character string gives 48 + 20 = 68.
		return HeapSizeUpperBoundBuilder.ForReferenceType<string>(Encoding.Unicode.GetByteCount(str));
	}

	internal static HeapSizeUpperBoundBuilder AreaSizeBuilder() => SizeCache[typeof(Area)];

	internal static HeapSizeUpperBoundBuilder ConnectionPointInfoSizeBuilder(ConnectionPointInfo connectionPointInfo)
	{
		ThrowIf.Argument.IsNull(connectionPointInfo, nameof(connectionPointInfo));

		// Example: a 2-character name gives 48 + 4 = 52. With the cached matrix 168, profile type
		// 12 and two lengths of 64 each, the contents come to 360 and the total is 48 + 360 = 408.
		return HeapSizeUpperBoundBuilder.ForReferenceType<ConnectionPointInfo>(
			StringSizeBuilder(connectionPointInfo.Name),
			SizeCache[typeof(TransformationMatrix)],
			SizeCache[typeof(PipeProfileType)],
			SizeCache[typeof(Length)],
			SizeCache[typeof(Length)]);
	}

	private static ConstantDictionary<Type, HeapSizeUpperBoundBuilder> InitSizeCache()
	{
		// Capacity 4 fits exactly the four types added below.
		var cache = ConstantDictionary.CreateBuilder<Type, HeapSizeUpperBoundBuilder>(capacity: 4);

		cache.Add(typeof(Area), InitAreaSizeBuilder());
		cache.Add(typeof(TransformationMatrix), InitTransformationMatrixSizeBuilder());
		cache.Add(typeof(PipeProfileType), InitPipeProfileTypeSizeBuilder());
		cache.Add(typeof(Length), InitLengthSizeBuilder());

		return cache.MoveToConstant();
	}

	private static HeapSizeUpperBoundBuilder InitAreaSizeBuilder()
	{
		return HeapSizeUpperBoundBuilder.ForReferenceType<Area>(
			HeapSizeUpperBoundBuilder.ForValueType<Prisarix.Common.InternationalSystemOfUnits.SquareMeter>(8));
	}

	private static HeapSizeUpperBoundBuilder InitTransformationMatrixSizeBuilder()
	{
		// Matrix 8 + 72 = 80 and position 8 + 24 = 32 sum to 112 inside a struct of 120, which is
		// wrapped in a class for 168.
		var matrixSize = HeapSizeUpperBoundBuilder.ForValueType<Matrix3>(72);
		var positionSize = HeapSizeUpperBoundBuilder.ForValueType<Position3D>(24);

		return HeapSizeUpperBoundBuilder.ForReferenceType<TransformationMatrix>(
			HeapSizeUpperBoundBuilder.ForValueType<TransformationMatrixStruct>(matrixSize, positionSize));
	}

	private static HeapSizeUpperBoundBuilder InitPipeProfileTypeSizeBuilder()
	{
		return HeapSizeUpperBoundBuilder.ForValueType<PipeProfileType>(sizeof(int));
	}

	private static HeapSizeUpperBoundBuilder InitLengthSizeBuilder()
	{
		return HeapSizeUpperBoundBuilder.ForReferenceType<Length>(
			HeapSizeUpperBoundBuilder.ForValueType<Prisarix.Common.InternationalSystemOfUnits.Meter>(8));
	}
}
