using Galmeria.CadInterop.Objects.CustomObjects;
using Galmeria.CadInterop.Objects.Primitives;

namespace Galmeria.CadPlatform.Osnap
{
    /// <summary>
    /// Предоставляет ссылки на сущности <see cref="CadDbEntityBase"/>.
    /// </summary>
    public interface ICustomOsnapInfo
    {
        /// <summary>
        /// Получает точки для привязки к режиму привязки.
        /// </summary>
        /// <param name="cadEnvironment">Cad окружение.</param>
        /// <param name="pickedObject">Объект, выбранный для привязки.</param>
        /// <param name="gsSelectionMark">Идентификатор выбора объекта. Идентификатор необходим для отображения GS
        /// маркеров выбранному объекту.</param>
        /// <param name="pickPoint">Точка, в которой был произведен выбор объекта.</param>
        /// <param name="lastPoint">Последняя известная точка.</param>
        /// <param name="viewXform">Матрица перевода подкомпонентов объекта из одной системы координат в другую.
        /// Предоставляется для того чтобы помочь клиентам определить, какие точки (например, две конечные точки,
        /// ближайшая точка и т.д.), были найдены.</param>
        /// <returns>Массив точек для механизма привязки. Это могут быть элементы или точки модели.</returns>
        CadPoint3D[] GetOsnapPoints(
            CadEnvironment cadEnvironment, 
            CadDbEntityBase pickedObject,
            GsMarker gsSelectionMark,
            CadPoint3D pickPoint,
            CadPoint3D lastPoint,
            CadMatrix3D viewXform);
    }
}
