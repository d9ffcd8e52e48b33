/*
 * Holds the process-wide thread blocker factory that CadTaskMethodBuilder<T> calls at each pending
 * await.
 */
namespace Galmeria.CadPlatform.Tasks;

public static class CadTaskConfiguration
{
    internal static Func<IThreadBlocker>? ThreadBlockerFactory;

    public static void UseThreadBlocker(Func<IThreadBlocker> threadBlockerFactory)
    {
        ThreadBlockerFactory = threadBlockerFactory;
    }
}
