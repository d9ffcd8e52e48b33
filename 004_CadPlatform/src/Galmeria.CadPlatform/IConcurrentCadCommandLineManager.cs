using System.ComponentModel;
using System.Threading.Tasks;
using Galmeria.CadInterop.Objects.Primitives;
using JetBrains.Annotations;

namespace Galmeria.CadPlatform
{
    /// <summary>
    /// Imitating user input in command line input bar.
    /// </summary>
    public interface IConcurrentCadCommandLineManager
    {
         /// <summary>
        /// Tries send string for execution.
        /// </summary>
        /// <remarks>
        /// This method processes the supplied string in exactly the same way as if the user typed the string at
        /// the keyboard and pressed the Enter key.
        /// Generally, the method does not wait for the string to complete processing, but there are exceptions.
        /// There are also some restrictions related to the use of this method, and some of the operations that can be
        /// requested with only a valid cad command.
        /// </remarks>
        /// <param name="string">String.</param>
        /// <param name="activate">True if cad frame window should be activated.</param>
        /// <param name="wrapUpInactiveDoc">True if a string is sent to a non-active document.</param>
        /// <param name="echoString">True if echo string to command line, false otherwise.</param>
        bool TrySendStringToExecute(
            [Localizable(false)]
            string @string,
            bool activate = true,
            bool wrapUpInactiveDoc = false,
            bool echoString = true);

        /// <summary>
        /// Determines whether a string can be sent for execution.
        /// </summary>
        /// <returns>Boolean result</returns>
        bool CanSendStringToExecute();

        /// <summary>
        /// Tries interrupt the current command execution.
        /// </summary>
        /// <remarks>
        /// This method simulates the pressing of the ESC key (CtrlCKey message), which will cancel the command in
        /// progress.
        /// SendStringToExecute can be used to initiate a command that will run asynchronously from the active command.
        /// After the call to SendCommand has been made, AutoCAD will initiate the supplied command.
        /// If the call to TryInterruptAsync is not made, once CElement::sendModelessCmd preceding the
        /// TryInterruptAsync call returns, the command will actually start.
        /// If TryInterruptAsync is called, the value of commandActive will be zero (TryInterruptAsync does not dump
        /// commands on the command queue), and SendStringToExecute will not return until the new native command has
        /// continued to the initial user input request point.
        /// </remarks>
        /// <param name="databaseId">Current database Id.</param>
        /// <returns>Task of the interruption.</returns>
        Task TryInterruptAsync([NotNull] CadDatabaseId databaseId);
    }
}
