using System.Threading;

namespace Galmeria.CadPlatform
{
    /// <summary>
    /// Объект способный выполнять действия в контексте конкурентной cad-среды.
    /// </summary>
    public interface IConcurrentCadContextExecutor
    {
        /// <summary>
        /// Sends the action to be executed from the thread on which CAD was initialized.
        /// </summary>
        void Send(CadEnvironmentAction action);

        /// <summary>
        /// Sends the action to be executed from the thread on which CAD was initialized ignoring any stop commands.
        /// </summary>
        void SendIgnoringStop(CadEnvironmentAction action);

        /// <summary>
        /// Executes the action from the current thread with the specified cancellation token.
        /// </summary>
        /// <param name="action">The action to be executed.</param>
        /// <param name="cancellationToken">The cancellation token to monitor for cancellation requests.</param>
        void Execute(CadEnvironmentAction action, CancellationToken cancellationToken);
    }
}
