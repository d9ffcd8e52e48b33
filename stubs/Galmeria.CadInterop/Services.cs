// Stand-in for the CAD host's interop services (Galmeria.CadInterop.Services): the document, input and object
// access services of a CAD session. Only the members that the plug-in calls; a plain in-memory behaviour.
using System.Diagnostics.CodeAnalysis;
using Galmeria.CadInterop.Objects;
using Galmeria.CadInterop.Objects.Primitives;

namespace Galmeria.CadInterop.Services;

/// <summary>
/// Opens the objects of the session's databases; the stand-in keeps them in memory by id.
/// </summary>
public sealed class OpenCadObjectService
{
    private readonly Dictionary<ObjectId, ICadDbObject> _objects = new();

    public ObjectId Add(ICadDbObject cadDbObject)
    {
        var id = new ObjectId(_objects.Count + 1);
        _objects.Add(id, cadDbObject);
        return id;
    }

    public bool TryOpen<T>(ObjectId id, OpenMode openMode, [MaybeNullWhen(false)] out T cadDbObject)
    {
        if (_objects.TryGetValue(id, out var found) && found is T typed)
        {
            cadDbObject = typed;
            return true;
        }

        cadDbObject = default;
        return false;
    }
}

public enum OpenMode
{
    ForRead,
    ForWrite
}

[Flags]
public enum PointHistory
{
    None = 0,
    Keyboard = 1,
    Transparent = 2,
    OrthoPoint = 4,
    Osnapped = 8,
    LastPointValid = 16,
    AlignedPoint = 32
}

public enum KeyWordStatus
{
    Ok,
    Cancel,
    None
}

[Flags]
public enum TextInputOptions
{
    None = 0
}

public interface ICurrentDocumentCookie : IDisposable;

public sealed class InputManager;
public sealed class MonitorData;
public sealed class CadPaletteManager;
public sealed class CurrentDocumentSwitcher;
public sealed class DocManager;
public sealed class CadDatabaseProvider;
public sealed class DocumentCloser;
public sealed class EntityToMeshConverter;
public sealed class EnvironmentVariablesManager;
public sealed class ProtectionManager;
