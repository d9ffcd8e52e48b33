/*
 * Wraps an interop input manager in the platform's InputManager.
 */
namespace Galmeria.CadPlatform.Services;

public interface IInputManagerFactory
{
    InputManager Create (CadInterop.Services.InputManager inputManager);
}
