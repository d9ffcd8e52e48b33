/*
 * Copies the registration and management services of an interop-level environment, the ones for
 * commands, custom objects, context menus, object snaps and reactors, into a stack-only readonly
 * value. The only precondition is that the source environment is initialized; each property is
 * then copied straight across with no wrapping or factory, unlike CadEnvironment, which wraps some
 * of its services.
 */
using Galmeria.CadInterop.Commands;
using Galmeria.CadInterop.CustomOsnapMode;
using Galmeria.CadInterop.EditorContextMenu;
using Galmeria.CadInterop.Objects.CustomObjects;
using Galmeria.CadInterop.Reactors.ApplicationReactors;
using Galmeria.CadInterop.Services;

namespace Galmeria.CadPlatform;

public readonly ref struct ExtendedCadEnvironment
{
    public ExtendedCadEnvironment
    (
        CadInterop.CadEnvironment environment
    )
    {
        // Rejects an uninitialized source before copying; this struct carries no IsInitialized
        // flag of its own for callers to test later.
        Guard.ThrowIf.Argument.IsStructNotInitialized(environment.IsInitialized);

        ProtectionManager = environment.ProtectionManager;
        CadCommandManager = environment.CadCommandManager;
        CadDbObjectInheritorRegister = environment.CadDbObjectInheritorRegister;
        EditorUIContextMenuManager = environment.EditorUIContextMenuManager;
        CustomOsnapManager = environment.CustomOsnapManager;
        EditorReactorRegistrator = environment.EditorReactorRegistrator;
        DbObjectDeserializationReactorManager = environment.DbObjectDeserializationReactorManager;
        DocManagerReactorRegistrator = environment.DocManagerReactorRegistrator;
        ViewReactorManager = environment.ViewReactorManager;
        QuitReactorRegistrator = environment.QuitReactorRegistrator;
    }

    public ProtectionManager ProtectionManager { get; }
    
    public CadCommandManager CadCommandManager { get; }
    
    public CadDbObjectInheritorRegister CadDbObjectInheritorRegister { get; }
    
    public EditorUIContextMenuManager EditorUIContextMenuManager { get; }
    
    public CustomOsnapManager CustomOsnapManager { get; }
    
    public EditorReactorRegistrator EditorReactorRegistrator { get; }
    
    public DbObjectDeserializationReactorManager DbObjectDeserializationReactorManager { get; }
    
    public DocManagerReactorRegistrator DocManagerReactorRegistrator { get; }
    
    public ViewReactorManager ViewReactorManager { get; }
    
    public QuitReactorRegistrator QuitReactorRegistrator { get; }
}
