using System.Buffers;

namespace Prisarix.Extensions;

public static class ArrayPoolExtensions
{
    /// <summary>
    /// Берёт из пула массив не короче <paramref name="minimumLength"/>; освобождение возвращает его в пул.
    /// </summary>
    public static ArrayPoolHandler<T> GetHandler<T>(this ArrayPool<T> pool, int minimumLength, out T[] array)
    {
        Guard.ThrowIf.Argument.IsNull(pool);
        array = pool.Rent(minimumLength);
        return new ArrayPoolHandler<T>(pool, array);
    }
}

public readonly struct ArrayPoolHandler<T>(ArrayPool<T> pool, T[] array) : IDisposable
{
    public void Dispose() => pool.Return(array);
}
