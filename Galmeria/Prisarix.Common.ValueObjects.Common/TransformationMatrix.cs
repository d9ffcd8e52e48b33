/*
 * Coordinate frame types: three axis vectors grouped as Matrix3, paired with a translation, and
 * wrapped by TransformationMatrix with accessors for the origin and each axis. The axes are stored
 * as given.
 */
namespace Prisarix.Common.ValueObjects.Common;

/// <summary>
/// Оси поворота.
/// </summary>
public readonly record struct Matrix3(Vector3 XAxis, Vector3 YAxis, Vector3 ZAxis);

/// <summary>
/// Поворот и перенос.
/// </summary>
public readonly record struct TransformationMatrixStruct(Matrix3 Rotation, Position3D Translation);

/// <summary>
/// Матрица преобразования: начало координат и три оси.
/// </summary>
public sealed record TransformationMatrix
{
    private readonly TransformationMatrixStruct _value;

    /// <summary>
    /// The ref readonly parameters pass the arguments without copies; they are copied once into the
    /// stored struct.
    /// </summary>
    public TransformationMatrix(ref readonly Position3D translation, ref readonly Vector3 xAxis,
        ref readonly Vector3 yAxis, ref readonly Vector3 zAxis)
    {
        _value = new TransformationMatrixStruct(new Matrix3(xAxis, yAxis, zAxis), translation);
    }

    public Position3D Translation => _value.Translation;

    public Vector3 XAxis() => _value.Rotation.XAxis;

    public Vector3 YAxis() => _value.Rotation.YAxis;

    public Vector3 ZAxis() => _value.Rotation.ZAxis;
}
