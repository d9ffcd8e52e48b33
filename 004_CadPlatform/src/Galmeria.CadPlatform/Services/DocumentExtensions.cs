/*
 * Adds LockIt, which rejects a null document cookie and wraps it in a new LockedDocumentCookie.
 */
using Galmeria.CadInterop.Objects.Primitives;
using Galmeria.CadPlatform.Cookies;

namespace Galmeria.CadPlatform.Services;

public static class DocumentExtensions
{
    public static LockedDocumentCookie LockIt(this CadDocumentCookie document)
    {
        Guard.ThrowIf.Argument.IsNull(document);

        return new LockedDocumentCookie(document);
    }
}
