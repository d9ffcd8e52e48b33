/*
 * Prompts the user through an interop input manager for points, angles, keywords, text, distances,
 * integers and reals, and can also print messages. The Try methods report success through their
 * return value and hand back the entered value through out parameters. Keyword input returns a
 * KeyWordStatus instead of a bool.
 */
namespace Galmeria.CadPlatform.Services;

public interface IInputManagerDelegate
{
    /// <summary>
    ///     Получения точки JigMode.
    /// </summary>
    bool TryGetPoint (CadInterop.Services.InputManager inputManager, CadDocumentCookie documentCookie,
        double scale, Position3D startPoint, string prompt, out Position3D point, out MonitorData resultMonitorData);

    /// <summary>
    ///     Получения точки JigMode.
    /// </summary>
    bool TryGetPoint (CadInterop.Services.InputManager inputManager, CadDocumentCookie documentCookie,
        double scale, string prompt, out Position3D point, out MonitorData resultMonitorData);

    /// <summary>
    /// Angle input measured from a start point at a given scale, like the point overloads.
    /// </summary>
    bool TryGetAngle (CadInterop.Services.InputManager inputManager, double scale, Position3D startPoint, string prompt, out Angle angle);

    /// <summary>
    /// Angle input that takes only a prompt.
    /// </summary>
    bool TryGetAngle (CadInterop.Services.InputManager inputManager, string prompt, out Angle angle);

    /// <summary>
    /// The chosen keyword comes back through keyWord, and the outcome is reported as a status.
    /// </summary>
    KeyWordStatus TryGetKeyWord (CadInterop.Services.InputManager inputManager, string prompt, string keyWords,
        TextInputOptions flags, out string keyWord);

    bool TryGetText (CadInterop.Services.InputManager inputManager, out string text);
    
    bool TryGetDistance (CadInterop.Services.InputManager inputManager,
        double scale, Position3D startPoint, string prompt, out Distance distance);
    
    bool TryGetInt(CadInterop.Services.InputManager inputManager, string prompt, out int result);
    
    bool TryGetReal(CadInterop.Services.InputManager inputManager, string prompt, out double result);

    void Print(CadInterop.Services.InputManager inputManager, string @string);
}
