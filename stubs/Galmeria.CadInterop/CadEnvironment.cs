// Stand-in for the CAD host's interop layer: the session services that the CAD hands to the plug-in.
using Galmeria.CadInterop.Commands;
using Galmeria.CadInterop.CustomOsnapMode;
using Galmeria.CadInterop.EditorContextMenu;
using Galmeria.CadInterop.Jiging;
using Galmeria.CadInterop.Objects.CustomObjects;
using Galmeria.CadInterop.ParametricModeling;
using Galmeria.CadInterop.Reactors.ApplicationReactors;
using Galmeria.CadInterop.Services;

namespace Galmeria.CadInterop;

public readonly struct CadEnvironment
{
    public CadEnvironment()
    {
        IsInitialized = true;
    }

    public bool IsInitialized { get; }

    /// <summary>
    /// Each service defaults to a new instance that the stub builds itself, not one handed over by
    /// the CAD session.
    /// </summary>
    public ContextMenuFactory ContextMenuFactory { get; init; } = new();
    public DocManager DocManager { get; init; } = new();
    public InputManager InputManager { get; init; } = new();
    public OpenCadObjectService OpenCadObjectService { get; init; } = new();
    public JigFactory JigFactory { get; init; } = new();
    public CustomOsnapActivator CustomOsnapActivator { get; init; } = new();
    public CurrentDocumentSwitcher CurrentDocumentSwitcher { get; init; } = new();
    public CadDatabaseProvider CadDatabaseProvider { get; init; } = new();
    public CadPaletteManager CadPaletteManager { get; init; } = new();
    public EntityToMeshConverter EntityToMeshConverter { get; init; } = new();
    public EnvironmentVariablesManager EnvironmentVariablesManager { get; init; } = new();
    public Mc3DPartsManipulator Mc3DPartsManipulator { get; init; } = new();
    public McFlattenService McFlattenService { get; init; } = new();
    public DocumentCloser DocumentCloser { get; init; } = new();
    public ProtectionManager ProtectionManager { get; init; } = new();
    public CadCommandManager CadCommandManager { get; init; } = new();
    public CadDbObjectInheritorRegister CadDbObjectInheritorRegister { get; init; } = new();
    public EditorUIContextMenuManager EditorUIContextMenuManager { get; init; } = new();
    public CustomOsnapManager CustomOsnapManager { get; init; } = new();
    public EditorReactorRegistrator EditorReactorRegistrator { get; init; } = new();
    public DbObjectDeserializationReactorManager DbObjectDeserializationReactorManager { get; init; } = new();
    public DocManagerReactorRegistrator DocManagerReactorRegistrator { get; init; } = new();
    public ViewReactorManager ViewReactorManager { get; init; } = new();
    public QuitReactorRegistrator QuitReactorRegistrator { get; init; } = new();
}
