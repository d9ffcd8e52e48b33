using Galmeria.CadInterop.Objects;

namespace Galmeria.CadPlatform.Cookies
{
    /// <summary>
    /// Представляет ссылку на CadDbObject, закрывающую объект при необходимости
    /// </summary>
    /// <typeparam name="T">Тип объекта</typeparam>
    public readonly struct CadObjectCookie<T> : IDisposable where T : class, ICadDbObject
    {
        /// <summary>
        /// Конструктор ссылки на CadDbObject, закрывающую объект при необходимости
        /// </summary>
        /// <param name="cadObject">CadDbObject</param>
        public CadObjectCookie(T cadObject)
        {
            Guard.ThrowIf.Argument.IsNull(cadObject);

            Object = cadObject;
        }

        /// <summary>
        /// Получает объект, ссылку на который представляет CadObjectCookie
        /// </summary>
        public T Object { get; }

        /// <summary>
        /// Closes the wrapped object. As a struct, every copy holds the same object, so dispose
        /// only one copy. default(CadObjectCookie&lt;T&gt;) skips the constructor and leaves Object
        /// null.
        /// </summary>
        public void Dispose() => Object.Close();
    }
}
