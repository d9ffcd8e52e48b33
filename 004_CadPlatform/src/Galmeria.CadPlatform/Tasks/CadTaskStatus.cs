/*
 * The outcome of a CAD task: success or failure.
 */
namespace Galmeria.CadPlatform.Tasks
{
    internal enum CadTaskStatus
    {
        Success,
        Failed
    }
}
