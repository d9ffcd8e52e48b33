using Galmeria.CadInterop.Services;

namespace Galmeria.CadPlatform.Cookies
{
    /// <summary>
    /// Представляет ссылку на документ и блокировку для чтения и записи в этот документ
    /// </summary>
    public readonly struct CurrentLockedDocumentCookie : IDisposable
    {
        private readonly ICurrentDocumentCookie _currentDocumentCookie;
        private readonly LockedDocumentCookie _lockedDocumentCookie;

        /// <summary>
        /// Конструктор для ссылки на документ с блокировкой для чтения и записи. Текущий документ будет переключаться на документ, ссылка на который будет содержаться в этой ссылке
        /// </summary>
        public CurrentLockedDocumentCookie(ICurrentDocumentCookie currentDocumentCookie, LockedDocumentCookie lockedDocumentCookie)
        {
            Guard.ThrowIf.Argument.IsNull(currentDocumentCookie);
            Guard.ThrowIf.Argument.IsNull(lockedDocumentCookie);

            _currentDocumentCookie = currentDocumentCookie;
            _lockedDocumentCookie = lockedDocumentCookie;
        }

        /// <summary>
        /// The current-document cookie is disposed before the lock is released, so its disposal
        /// still runs while the document is locked. Keep this order.
        /// </summary>
        public void Dispose()
        {
            _currentDocumentCookie.Dispose();
            _lockedDocumentCookie.Dispose();
        }
    }
}
