/*
 * Handles interactive user input in the CAD. Each method null-checks its reference arguments and
 * then passes the call, with the wrapped interop input manager, to the input manager delegate,
 * which does the actual prompting. Results reach the caller through out parameters, and the
 * delegate's bool or KeyWordStatus is returned unchanged.
 */
using Galmeria.CadInterop.Objects.Primitives;
using Galmeria.CadInterop.Services;
using Prisarix.Common.ValueObjects.Common;

namespace Galmeria.CadPlatform.Services
{
    public readonly ref struct InputManager
    {
        /// <summary>
        /// Passed as the first argument to every delegate call, so all prompts go through this
        /// interop manager.
        /// </summary>
        private readonly CadInterop.Services.InputManager _inputManager;
        private readonly IInputManagerDelegate _inputManagerDelegate;

        public InputManager(CadInterop.Services.InputManager inputManager, IInputManagerDelegate inputManagerDelegate)
        {
            Guard.ThrowIf.Argument.IsNull(inputManagerDelegate);

            _inputManager = inputManager;
            _inputManagerDelegate = inputManagerDelegate;
        }

        /// <summary>
        /// This overload also forwards a start point alongside the scale. The document cookie and
        /// the prompt must be non-null, while the point and monitor data come back from the
        /// delegate.
        /// </summary>
        public bool TryGetPoint(CadDocumentCookie documentCookie, double scale, Position3D startPoint, string prompt, out Position3D point, out MonitorData resultMonitorData)
        {
            Guard.ThrowIf.Argument.IsNull(documentCookie);
            Guard.ThrowIf.Argument.IsNull(prompt);

            return _inputManagerDelegate.TryGetPoint(_inputManager, documentCookie, scale, startPoint, prompt, out point, out resultMonitorData);
        }

        /// <summary>
        /// Same as the overload above, without a start point; it calls the matching delegate
        /// overload.
        /// </summary>
        public bool TryGetPoint(CadDocumentCookie documentCookie, double scale, string prompt, out Position3D point, out MonitorData resultMonitorData)
        {
            Guard.ThrowIf.Argument.IsNull(documentCookie);
            Guard.ThrowIf.Argument.IsNull(prompt);

            return _inputManagerDelegate.TryGetPoint(_inputManager, documentCookie, scale, prompt, out point, out resultMonitorData);
        }

        /// <summary>
        /// Passes the scale and start point on with the prompt; the angle comes back through out.
        /// </summary>
        public bool TryGetAngle(double scale, Position3D startPoint, string prompt, out Angle angle)
        {
            Guard.ThrowIf.Argument.IsNull(prompt);

            return _inputManagerDelegate.TryGetAngle(_inputManager, scale, startPoint, prompt, out angle);
        }

        /// <summary>
        /// Takes only a prompt, leaving scale and start point to the delegate.
        /// </summary>
        public bool TryGetAngle(string prompt, out Angle angle)
        {
            Guard.ThrowIf.Argument.IsNull(prompt);

            return _inputManagerDelegate.TryGetAngle(_inputManager, prompt, out angle);
        }

        /// <summary>
        /// Both prompt and keyWords must be non-null. The flags pass through unchanged, and the
        /// outcome is a KeyWordStatus rather than a bool.
        /// </summary>
        public KeyWordStatus TryGetKeyWord(string prompt, string keyWords, TextInputOptions flags, out string keyWord)
        {
            Guard.ThrowIf.Argument.IsNull(prompt);
            Guard.ThrowIf.Argument.IsNull(keyWords);

            return _inputManagerDelegate.TryGetKeyWord(_inputManager, prompt, keyWords, flags, out keyWord);
        }

        /// <summary>
        /// This is the only input method with no prompt, so it has nothing to check.
        /// </summary>
        public bool TryGetText(out string text)
        {
            return _inputManagerDelegate.TryGetText(_inputManager, out text);
        }

        public bool TryGetDistance(double scale, Position3D startPoint, string prompt, out Distance distance)
        {
            Guard.ThrowIf.Argument.IsNull(prompt);

            return _inputManagerDelegate.TryGetDistance(_inputManager, scale, startPoint, prompt, out distance);
        }

        public bool TryGetInt(string prompt, out int result)
        {
            Guard.ThrowIf.Argument.IsNull(prompt);

            return _inputManagerDelegate.TryGetInt(_inputManager, prompt, out result);
        }

        public bool TryGetReal(string prompt, out double result)
        {
            Guard.ThrowIf.Argument.IsNull(prompt);

            return _inputManagerDelegate.TryGetReal(_inputManager, prompt, out result);
        }

        /// <summary>
        /// Sends text to the delegate for output; a null string fails the guard.
        /// </summary>
        public void Print(string @string)
        {
            Guard.ThrowIf.Argument.IsNull(@string);

            _inputManagerDelegate.Print(_inputManager, @string);
        }
    }
}
