/*
 * Wraps a CAD database object in a cookie, so that disposing it, for example at the end of a using
 * block, closes the object.
 */
using Galmeria.CadInterop.Objects;

namespace Galmeria.CadPlatform.Cookies
{
    /// <summary>
    /// Содержит методы-расширения для работы с CadDbCookie
    /// </summary>
    public static class CadDbObjectExtensions
    {
        public static CadObjectCookie<T> ToCookie<T>(this T cadDbObject) where T : class, ICadDbObject
        {
            Guard.ThrowIf.Argument.IsNull(cadDbObject);

            // A null object fails the guard before any cookie is created.
            return new CadObjectCookie<T>(cadDbObject);
        }
    }
}
