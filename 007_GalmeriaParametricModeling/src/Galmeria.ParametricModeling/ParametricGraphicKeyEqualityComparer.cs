/*
 * Gives FASTER value-based hashing and equality for ParametricGraphicKey. GetHashCode64
 * concatenates the key bytes with the UTF-8 bytes of each variable name and value into a pooled
 * buffer, then hashes that buffer with 64-bit FNV-1a. Equals compares the bytes, then compares
 * variables pairwise by position using ordinal comparison. Both methods depend on Variables being
 * sorted by name when the key is built, so keys made from equal dictionaries walk their variables
 * in the same order.
 */
using System.Buffers;
using System.Text;
using FASTER.core;
using Prisarix.Extensions;

namespace Galmeria.ParametricModeling;

/// <summary>
/// The equality comparer for <see cref="ParametricGraphicKey"/>.
/// </summary>
/// <remarks>
/// Long hash code of <see cref="ParametricGraphicKey"/>
/// is calculated collecting various parameters.
/// </remarks>
internal sealed class ParametricGraphicKeyEqualityComparer : IFasterEqualityComparer<ParametricGraphicKey>
{
    /// <summary>
    /// This is the standard 64-bit FNV prime, used as the multiplier after each byte.
    /// </summary>
    private const ulong FnvPrime = unchecked(1099511628211uL);

    /// <summary>
    /// This is the standard 64-bit FNV offset basis, the starting hash. For empty data,
    /// ComputeFnv1AHash64 returns exactly this value cast to long.
    /// </summary>
    private const ulong FnvOffsetBasis = unchecked(14695981039346656037uL);

    public long GetHashCode64(ref ParametricGraphicKey parametricGraphicKey)
    {
        Guard.ThrowIf.Argument.IsNull(parametricGraphicKey);

        // The exact total length is summed before renting so the buffer is large enough for every
        // write below.
        var buffLen = parametricGraphicKey.Bytes.Length;

        foreach (var variable in parametricGraphicKey.Variables)
        {
            buffLen += Encoding.UTF8.GetByteCount(variable.Name);
            buffLen += Encoding.UTF8.GetByteCount(variable.Value);
        }

        // A pooled array may be longer than requested. Only its first buffLen bytes are written
        // and hashed, and the handler returns the array to the pool on dispose.
        using var handler = ArrayPool<byte>.Shared.GetHandler(buffLen, out var bytes);

        var realLen = 0;

        // Write key bytes
        Buffer.BlockCopy(
            src: parametricGraphicKey.Bytes,
            srcOffset: 0,
            dst: bytes,
            dstOffset: 0,
            count: parametricGraphicKey.Bytes.Length);
        realLen += parametricGraphicKey.Bytes.Length;

        // Write key variables
        foreach (var variable in parametricGraphicKey.Variables)
        {
            // GetBytes returns the number of bytes it wrote, which advances realLen to the next
            // write offset.
            realLen += Encoding.UTF8.GetBytes(
                s: variable.Name,
                charIndex: 0,
                charCount: variable.Name.Length,
                bytes: bytes,
                byteIndex: realLen);

            // No separator is written between strings, so name "ab" with value "c" hashes the same
            // as "a" with "bc". Equals still compares names and values separately, so such keys
            // remain distinct.
            realLen += Encoding.UTF8.GetBytes(
                s: variable.Value,
                charIndex: 0,
                charCount: variable.Value.Length,
                bytes: bytes,
                byteIndex: realLen);
        }

        return ComputeFnv1AHash64(bytes.AsSpan(start: 0, length: buffLen));
    }

    private static long ComputeFnv1AHash64(ReadOnlySpan<byte> data)
    {
        var hashCode = FnvOffsetBasis;
        foreach (var b in data)
        {
            hashCode ^= b;
            hashCode *= FnvPrime;
        }

        // The unchecked bit pattern is reinterpreted as long, so the result can be negative.
        return (long) hashCode;
    }

    public bool Equals(ref ParametricGraphicKey left, ref ParametricGraphicKey right)
    {
        Guard.ThrowIf.Argument.IsNull(left);
        Guard.ThrowIf.Argument.IsNull(right);

        // SequenceEqual also returns false when the lengths differ.
        if (!left.Bytes.AsSpan().SequenceEqual(right.Bytes))
        {
            return false;
        }

        if (left.Variables.Count != right.Variables.Count)
        {
            return false;
        }

        // Comparing by index is only valid because both lists were sorted by name at construction.
        for (var i = 0; i < right.Variables.Count; ++i)
        {
            var rightVariable = right.Variables[i];
            var leftVariable = left.Variables[i];

            if (!rightVariable.Name.Equals(leftVariable.Name, StringComparison.Ordinal))
            {
                return false;
            }

            if (!rightVariable.Value.Equals(leftVariable.Value, StringComparison.Ordinal))
            {
                return false;
            }
        }

        return true;
    }
}
