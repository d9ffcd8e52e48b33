// Stand-in for the CAD host's interop layer: palettes, context menus, osnaps, commands, application
// reactors, jigs, parametric 3D parts and reactor arguments. Plain types that the plug-in passes through.
using Galmeria.CadInterop.Objects;

namespace Galmeria.CadInterop.CadPalettes
{
    public sealed record PaletteId(Guid Value);

    public sealed record PaletteSetId(Guid Value);

    public interface IPaletteView;
}

namespace Galmeria.CadInterop.EditorContextMenu
{
    public sealed class ContextMenuFactory;

    public sealed class EditorUIContextMenuManager;

    public interface IContextMenu;
}

namespace Galmeria.CadInterop.CustomOsnapMode
{
    public sealed class CustomOsnapActivator;

    public sealed class CustomOsnapManager;
}

namespace Galmeria.CadInterop.Commands
{
    public sealed class CadCommandManager;
}

namespace Galmeria.CadInterop.Reactors.ApplicationReactors
{
    public sealed class EditorReactorRegistrator;

    public sealed class DbObjectDeserializationReactorManager;

    public sealed class DocManagerReactorRegistrator;

    public sealed class ViewReactorManager;

    public sealed class QuitReactorRegistrator;
}

namespace Galmeria.CadInterop.Reactors
{
    public interface IDocManagerReactorController;

    public sealed class InputPointFilterParameters;

    public sealed class InputPointFilterResult;

    public sealed class InputPointMonitorParameters;

    public sealed class InputPointMonitorResult;
}

namespace Galmeria.CadInterop.ParametricModeling
{
    public sealed class Mc3DPartsManipulator;

    public sealed class McFlattenService;
}

namespace Galmeria.CadInterop.Jiging
{
    public interface IJig<out T> where T : class, ICadDbEntity;

    public sealed class JigFactory;

    public enum DragResult
    {
        Normal,
        Cancel,
        Other,
        Null
    }

    public sealed record DragPrompt(string Message);

    public enum JigCursorType
    {
        NotSet,
        Crosshair,
        RubberBand
    }

    [Flags]
    public enum UserInputControls
    {
        Default = 0
    }
}
