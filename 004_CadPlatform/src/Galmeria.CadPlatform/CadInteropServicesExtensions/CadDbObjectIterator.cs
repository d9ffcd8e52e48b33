using System.Collections;
using System.Collections.Generic;
using Galmeria.CadInterop.Objects;
using Galmeria.CadInterop.Objects.Primitives;
using Galmeria.CadInterop.Services;
using Guard;

namespace Galmeria.CadPlatform.CadInteropServicesExtensions
{
    /// <summary>
    /// Итератор по открытым <see cref="ICadDbObject"/>.
    /// </summary>
    public ref struct CadDbObjectIterator<TCadDbObject>
        where TCadDbObject: class, ICadDbObject
    {
        private readonly OpenCadObjectService _openService;
        
        private readonly IEnumerator<ObjectId> _enumerator;
        
        private readonly OpenMode _openMode;

        /// <summary>
        /// Инициализирует <see cref="CadDbObjectIterator{TCadDbEntity}"/>.
        /// </summary>
        /// <param name="openService">Сервис открытия объектов. <see cref="OpenCadObjectService"/>.</param>
        /// <param name="enumerator">Перечислитель прикладных объектов <see cref="ObjectId"/>.</param>
        /// <param name="openMode">Режим открытия объектов.</param>
        internal CadDbObjectIterator(
            OpenCadObjectService openService,
            IEnumerator<ObjectId> enumerator, 
            OpenMode openMode)
        {
            ThrowIf.Argument.IsNull(enumerator, nameof(enumerator));

            _openService = openService;
            _enumerator = enumerator;
            _openMode = openMode;
            Current = default;
        }
        
        /// <summary>
        /// Возвращает перечислитель итерируемого объекта.
        /// </summary>
        public CadDbObjectIterator<TCadDbObject> GetEnumerator()
        {
            // This returns a copy, which lets the iterator be used directly in foreach. The copy
            // shares the same underlying enumerator, so iterating advances both.
            return this;
        }

        /// <summary>
        /// Текущий открытый объект.
        /// </summary>
        public TCadDbObject? Current { get; private set; }

        public bool MoveNext()
        {
            if (!_enumerator.MoveNext())
            {
                return false;
            }

            // An id that cannot be opened throws through the postcondition check instead of being
            // skipped, which ends the enumeration.
            var isOpened = _openService.TryOpen<TCadDbObject>(_enumerator.Current, _openMode, out var cadDbObject);
            ThrowIf.Postcondition.Failed(isOpened, "isOpened");
            // The previous Current is not closed when the iterator moves on. Each opened object
            // must be closed by the caller.
            Current = cadDbObject;
            return true;
        }

        /// <summary>
        /// Выполняет определяемые приложением задачи, связанные с удалением, высвобождением или сбросом неуправляемых ресурсов.
        /// </summary>
        public void Dispose()
        {
            // Only the id enumerator is disposed here; objects already yielded stay open.
            _enumerator.Dispose();
        }
    }
}
