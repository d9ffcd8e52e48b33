/*
 * Makes a document current through the switcher, locks it and returns a cookie for that state.
 */
namespace Galmeria.CadPlatform.Services;

public interface ICurrentLockedDocumentSwitcher
{
    CurrentLockedDocumentCookie WorkWithAndLock(CurrentDocumentSwitcher currentDocumentSwitcher, CadDocumentCookie document);
}
