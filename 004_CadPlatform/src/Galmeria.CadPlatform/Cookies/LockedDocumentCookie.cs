using Galmeria.CadInterop.Objects.Primitives;

namespace Galmeria.CadPlatform.Cookies
{
    /// <summary>
    /// Представляет ссылку на документ и блокировку для чтения и записи в этот документ
    /// </summary>
    public sealed class LockedDocumentCookie : IDisposable
    {
        private readonly CadDocumentCookie _document;

        /// <summary>
        /// Конструктор для ссылки на документ с блокировкой для чтения и записи
        /// </summary>
        /// <param name="document">Ссылка на документ</param>
        public LockedDocumentCookie(CadDocumentCookie document)
        {
            Guard.ThrowIf.Argument.IsNull(document);

            _document = document;
            // The lock is taken here and released only by Dispose, so create this object in a
            // using block to pair Lock with Unlock.
            _document.Lock(DocLockMode.AutoReadWrite, null, true);
        }

        public void Dispose() => _document.Unlock();
    }
}
