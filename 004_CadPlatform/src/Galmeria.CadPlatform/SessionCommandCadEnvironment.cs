/*
 * Builds the environment handed to session commands: the shared service set comes from a
 * CadEnvironment made by the injected factory, and a document closer is added on top. Every
 * service property forwards to that wrapped value, so it reads whatever the factory produced, and
 * only DocumentCloser is taken straight from the interop environment.
 */
using Galmeria.CadInterop.EditorContextMenu;
using Galmeria.CadInterop.Services;
using Galmeria.CadInterop.CustomOsnapMode;
using Galmeria.CadPlatform.Palettes;
using Galmeria.CadInterop.ParametricModeling;
using Galmeria.CadPlatform.Jiging;
using Galmeria.CadPlatform.Services;

namespace Galmeria.CadPlatform;

public readonly ref struct SessionCommandCadEnvironment
{
    /// <summary>
    /// A ref struct field is allowed here only because this type is itself a ref struct.
    /// </summary>
    private readonly CadPlatform.CadEnvironment _environment;

    public SessionCommandCadEnvironment
    (
        CadInterop.CadEnvironment environment,
        IConcurrentCadEnvironmentFactory cadEnvironmentFactory
    )
    {
        Guard.ThrowIf.Argument.IsStructNotInitialized(environment.IsInitialized);
        Guard.ThrowIf.Argument.IsNull(cadEnvironmentFactory);

        // The factory decides how the input manager, jig factory and palette factory are wrapped;
        // this type never builds them itself.
        _environment = cadEnvironmentFactory.Create(environment);

        DocumentCloser = environment.DocumentCloser;
    }

    public ContextMenuFactory ContextMenuFactory => _environment.ContextMenuFactory;

    public DocManager DocManager => _environment.DocManager;

    public Services.InputManager InputManager => _environment.InputManager;

    public OpenCadObjectService OpenCadObjectService => _environment.OpenCadObjectService;

    public JigFactory JigFactory => _environment.JigFactory;

    public CustomOsnapActivator CustomOsnapActivator => _environment.CustomOsnapActivator;

    public CurrentDocumentSwitcher CurrentDocumentSwitcher => _environment.CurrentDocumentSwitcher;

    public CadDatabaseProvider CadDatabaseProvider => _environment.CadDatabaseProvider;

    public PaletteSetCachedFactory PaletteSetCachedFactory => _environment.PaletteSetCachedFactory;

    public EntityToMeshConverter EntityToMeshConverter => _environment.EntityToMeshConverter;

    public EnvironmentVariablesManager EnvironmentVariablesManager => _environment.EnvironmentVariablesManager;

    public Mc3DPartsManipulator Mc3DPartsManipulator => _environment.Mc3DPartsManipulator;

    public McFlattenService McFlattenService => _environment.McFlattenService;

    public DocumentCloser DocumentCloser { get; }
}
