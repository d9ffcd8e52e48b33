/*
 * Converts a ParametricGraphicValue to and from FASTER's binary stream. It writes the
 * connection-point count, then for each point its name, its transformation (translation in meters
 * plus three axis vectors), its profile type as an int, and its width and height in meters, and
 * finally the surface area in square meters. The read helpers mirror the write helpers field by
 * field, so any change in order on one side shifts every later value on the other.
 */
using static Prisarix.Common.InternationalSystemOfUnits.Access.ValueObjectsAccess;
using Prisarix.Common.ValueObjects.Common;
using Vector3 = Prisarix.Common.ValueObjects.Common.Vector3;

namespace Galmeria.ParametricModeling;

/// <summary>
/// Provides methods for serializing and deserializing parametric graphics objects.
/// </summary>
internal sealed class ParametricGraphicValueObjectSerializer
    : FASTER.core.BinaryObjectSerializer<ParametricGraphicValue>
{
    public override void Deserialize(
        out ParametricGraphicValue obj)
    {
        var count = reader.ReadInt32();
        // The count read from the stream is used as the initial capacity.
        var connectionPoints = new Dictionary<string, ModelsRepository.DataProvider.ConnectionPointInfo>(count);

        for (var i = 0; i < count; ++i)
        {
            var name = reader.ReadString();
            var transformation = ReadTransformation();
            // The int is cast straight to the enum, so a number with no named member still
            // produces an enum value.
            var profileType = (ModelsRepository.DataProvider.PipeProfileType) reader.ReadInt32();
            var width = Prisarix.Common.ValueObjects.Common.Length.CreateOrThrow(ReadMeter());
            var height = Prisarix.Common.ValueObjects.Common.Length.CreateOrThrow(ReadMeter());

            var connectionPointInfo = new ModelsRepository.DataProvider.ConnectionPointInfo(
                name,
                transformation,
                profileType,
                width,
                height);

            // Entries are keyed by each point's stored Name, because Serialize writes only the
            // values and not the original dictionary keys. Add throws if two points share a name.
            connectionPoints.Add(name, connectionPointInfo);
        }

        var surfaceArea = Prisarix.Common.ValueObjects.Common.Area.CreateOrThrow(ReadSquareMeter());

        obj = new ParametricGraphicValue(connectionPoints, surfaceArea);
    }

    /// <summary>
    /// With one connection point, the output is a 4-byte count, the length-prefixed name, 12
    /// doubles for the transformation (96 bytes), a 4-byte profile type, width and height (16
    /// bytes), and the 8-byte area.
    /// </summary>
    public override void Serialize(ref ParametricGraphicValue obj)
    {
        Guard.ThrowIf.Argument.IsNull(obj);

        writer.Write(obj.ConnectionPoints.Count);

        // The loop iterates Values only, so the dictionary keys themselves are not persisted.
        foreach (var connectionPoint in obj.ConnectionPoints.Values)
        {
            writer.Write(connectionPoint.Name);
            WriteTransformation(connectionPoint.Transformation);
            writer.Write((int) connectionPoint.ProfileType);
            WriteMeter(connectionPoint.Width.Meter);
            WriteMeter(connectionPoint.Height.Meter);
        }

        WriteSquareMeter(obj.SurfaceArea.SquareMeter);
    }

    private TransformationMatrix ReadTransformation()
    {
        // C# evaluates arguments left to right, so X, Y and Z are read in the order
        // WriteTransformation writes them.
        var position3D = new Position3D(ReadMeter(), ReadMeter(), ReadMeter());
        var xAxis = ReadVector3();
        var yAxis = ReadVector3();
        var zAxis = ReadVector3();

        return new TransformationMatrix(ref position3D, ref xAxis, ref yAxis, ref zAxis);
    }

    private Prisarix.Common.InternationalSystemOfUnits.Meter ReadMeter()
    {
        // The stored double is interpreted as meters.
        return Meter.FromMeter(reader.ReadDouble());
    }

    private Prisarix.Common.InternationalSystemOfUnits.SquareMeter ReadSquareMeter()
    {
        return SquareMeter.FromSquareMeter(reader.ReadDouble());
    }

    private Vector3 ReadVector3()
    {
        var x = reader.ReadDouble();
        var y = reader.ReadDouble();
        var z = reader.ReadDouble();

        return new Vector3(x, y, z);
    }

    private void WriteTransformation(TransformationMatrix transformation)
    {
        // The translation is written before the axes, matching the read order in
        // ReadTransformation.
        WriteMeter(transformation.Translation.X);
        WriteMeter(transformation.Translation.Y);
        WriteMeter(transformation.Translation.Z);

        // The axes are written in X, Y, Z order, matching the three ReadVector3 calls.
        WriteVector3(transformation.XAxis());
        WriteVector3(transformation.YAxis());
        WriteVector3(transformation.ZAxis());
    }

    private void WriteMeter(Prisarix.Common.InternationalSystemOfUnits.Meter meter)
    {
        writer.Write(meter.ValueInMeter());
    }

    private void WriteSquareMeter(Prisarix.Common.InternationalSystemOfUnits.SquareMeter squareMeter)
    {
        writer.Write(squareMeter.ValueInSquareMeter());
    }

    private void WriteVector3(Vector3 vector)
    {
        writer.Write(vector.X);
        writer.Write(vector.Y);
        writer.Write(vector.Z);
    }
}
