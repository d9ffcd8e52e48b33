/*
 * Writes a key as the byte-array length, the bytes, the variable count, and then each name and
 * value string. Deserialize reads the fields back in that same order and rebuilds the key through
 * its constructor, which re-sorts the variables and recomputes the size.
 */
namespace Galmeria.ParametricModeling;

internal sealed class ParametricGraphicKeyObjectSerializer
    : FASTER.core.BinaryObjectSerializer<ParametricGraphicKey>
{
    public override void Deserialize(out ParametricGraphicKey obj)
    {
        var bytesLen = reader.ReadInt32();
        var bytes = reader.ReadBytes(bytesLen);

        var count = reader.ReadInt32();
        var variables = new Dictionary<string, string>(count);
        for(var i = 0; i < count; ++i)
        {
            var name = reader.ReadString();
            var value = reader.ReadString();

            // Dictionary.Add throws if the stream contains the same name twice.
            variables.Add(name, value);
        }

        obj = new ParametricGraphicKey(bytes, variables);
    }

    public override void Serialize(
        ref ParametricGraphicKey obj)
    {
        Guard.ThrowIf.Argument.IsNull(obj);

        writer.Write(obj.Bytes.Length);
        writer.Write(obj.Bytes);

        writer.Write(obj.Variables.Count);
        foreach (var (name, value) in obj.Variables)
        {
            writer.Write(name);
            writer.Write(value);
        }
    }
}
