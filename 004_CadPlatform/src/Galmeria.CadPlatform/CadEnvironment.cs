/*
 * Collects the CAD services a command needs from an interop-level environment into one stack-only
 * value. Most services are copied as they are; the input manager and jig factory are passed
 * through the supplied factories to get this layer's wrappers, and the palette set factory is
 * built from the interop palette manager plus the supplied delegate factory. Because it is a
 * readonly ref struct it cannot be boxed, stored in a class field or captured by a lambda or async
 * method, so it lives only for the call that uses it.
 */
using Galmeria.CadInterop.CustomOsnapMode;
using Galmeria.CadInterop.EditorContextMenu;
using Galmeria.CadInterop.Reactors.ApplicationReactors;
using Galmeria.CadInterop.Services;
using Prisarix.Common.CodeConventions.Attributes;
using Galmeria.CadInterop.ParametricModeling;
using Galmeria.CadPlatform.Jiging;
using Galmeria.CadPlatform.Palettes;
using Galmeria.CadPlatform.Services;

namespace Galmeria.CadPlatform;

/// <summary>
/// A default instance skips the constructor, leaving IsInitialized false and every property at its
/// default, so callers must test IsInitialized before reading anything.
/// </summary>
[StructShouldBeCheckedBeforeUse(nameof(IsInitialized))]
public readonly ref struct CadEnvironment
{
    public CadEnvironment
    (
        CadInterop.CadEnvironment environment,
        IPaletteSetDelegateCachedFactory paletteSetDelegateCachedFactory,
        IInputManagerFactory inputManagerFactory,
        IJigFactoryCreator jigFactoryCreator
    )
    {
        // Every check runs before any assignment, so a bad argument throws before any property is
        // set.
        Guard.ThrowIf.Argument.IsStructNotInitialized(environment.IsInitialized);
        Guard.ThrowIf.Argument.IsNull(paletteSetDelegateCachedFactory);
        Guard.ThrowIf.Argument.IsNull(inputManagerFactory);
        Guard.ThrowIf.Argument.IsNull(jigFactoryCreator);
        
        ContextMenuFactory = environment.ContextMenuFactory;
        DocManager = environment.DocManager;
        InputManager = inputManagerFactory.Create(environment.InputManager);
        OpenCadObjectService = environment.OpenCadObjectService;
        JigFactory = jigFactoryCreator.Create(environment.JigFactory);
        CustomOsnapActivator = environment.CustomOsnapActivator;
        CurrentDocumentSwitcher = environment.CurrentDocumentSwitcher;
        CadDatabaseProvider = environment.CadDatabaseProvider;
        PaletteSetCachedFactory = new PaletteSetCachedFactory(environment.CadPaletteManager, paletteSetDelegateCachedFactory);
        EntityToMeshConverter = environment.EntityToMeshConverter;
        EnvironmentVariablesManager = environment.EnvironmentVariablesManager;
        Mc3DPartsManipulator = environment.Mc3DPartsManipulator;
        McFlattenService = environment.McFlattenService;
        
        // Set last, after every service is assigned, so true means the constructor ran to its end.
        IsInitialized = true;
    }

    public ContextMenuFactory ContextMenuFactory { get; }

    public DocManager DocManager { get; }

    public Services.InputManager InputManager { get; }

    public OpenCadObjectService OpenCadObjectService { get; }

    public JigFactory JigFactory { get; }

    public CustomOsnapActivator CustomOsnapActivator { get; }

    public CurrentDocumentSwitcher CurrentDocumentSwitcher { get; }

    public CadDatabaseProvider CadDatabaseProvider { get; }

    public PaletteSetCachedFactory PaletteSetCachedFactory { get; }

    public EntityToMeshConverter EntityToMeshConverter { get; }

    public EnvironmentVariablesManager EnvironmentVariablesManager { get; }
    
    public Mc3DPartsManipulator Mc3DPartsManipulator { get; }
    
    public McFlattenService McFlattenService { get; }

    public bool IsInitialized { get; }
}
