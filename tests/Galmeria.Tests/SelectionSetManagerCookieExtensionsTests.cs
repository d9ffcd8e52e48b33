/*
 * Tests the extension methods of SelectionSetManagerCookie that take the CAD pre-selection when it
 * fits the request and otherwise prompt the user. The stub manager plays the user: Manager sets
 * the pre-selection and queues one pick, Picked, and an empty queue makes every prompt fail as a
 * cancel. By the cases below, a single any-level pick accepts one item with up to one subentity
 * path, and a single top-level pick one item with none. Any-level entities accept any non-empty
 * set, and top-level entities a set whose items all have none.
 */
using Galmeria.CadInterop.Objects.Primitives;
using Galmeria.CadPlatform.CadInteropServicesExtensions;

namespace Galmeria.Tests;

public sealed class SelectionSetManagerCookieExtensionsTests
{
    /// <summary>
    /// The items differ in their count of subentity paths, 0, 1 or 2; Picked, with its own id 4,
    /// tells a prompted result apart from the pre-selection.
    /// </summary>
    private static readonly SelectionItem TopLevel = new(new ObjectId(1), new SubentityPaths(0));
    private static readonly SelectionItem OnePath = new(new ObjectId(2), new SubentityPaths(1));
    private static readonly SelectionItem TwoPaths = new(new ObjectId(3), new SubentityPaths(2));
    private static readonly SelectionItem Picked = new(new ObjectId(4), new SubentityPaths(0));

    [Fact]
    public void FittingPreSelectionIsTakenWithoutPromptOtherwiseTheUserIsPrompted()
    {
        // A fitting pre-selection: the user's pick stays unused.
        var manager = Manager([OnePath]);
        Assert.True(manager.TrySelectOneAnyLevelEntityIfNotSelected("p", out var item));
        Assert.Equal(OnePath, item);
        manager = Manager([TopLevel]);
        Assert.True(manager.TrySelectOneTopLevelEntityIfNotSelected("p", out var id));
        Assert.Equal(TopLevel.Id, id);
        manager = Manager([TwoPaths]);
        Assert.True(manager.TrySelectAnyLevelEntitiesIfNotSelected("p", out var set));
        Assert.Equal([TwoPaths], set.Items);
        // Two top-level items with different ids, 1 and 5.
        manager = Manager([TopLevel, TopLevel with { Id = new ObjectId(5) }]);
        Assert.True(manager.TrySelectTopLevelEntitiesIfNotSelected("p", out var ids));
        Assert.Equal([new ObjectId(1), new ObjectId(5)], ids.Ids);
        // manager is the last one built, so only the top-level entities case is shown to leave its
        // queued pick unused.
        Assert.Single(manager.Picks);

        // A pre-selection that does not fit, or none: the user's pick is returned.
        Assert.True(Manager([TwoPaths]).TrySelectOneAnyLevelEntityIfNotSelected("p", out item));
        Assert.Equal(Picked, item);
        Assert.True(Manager([TopLevel, TopLevel]).TrySelectOneAnyLevelEntityIfNotSelected("p", out item));
        Assert.Equal(Picked, item);
        Assert.True(Manager([OnePath]).TrySelectOneTopLevelEntityIfNotSelected("p", out id));
        Assert.Equal(Picked.Id, id);
        Assert.True(Manager([TopLevel, TopLevel]).TrySelectOneTopLevelEntityIfNotSelected("p", out id));
        Assert.Equal(Picked.Id, id);
        Assert.True(Manager([TopLevel, OnePath]).TrySelectTopLevelEntitiesIfNotSelected("p", out ids));
        Assert.Equal([Picked.Id], ids.Ids);
        Assert.True(Manager([]).TrySelectAnyLevelEntitiesIfNotSelected("p", out set));
        Assert.Equal([Picked], set.Items);

        // The user cancels the prompt.
        var cancelled = Manager([]);
        // Emptying the queue makes the stub's prompts fail, and the empty pre-selection forces a
        // prompt in all four methods, which must then return false.
        cancelled.Picks.Clear();
        Assert.False(cancelled.TrySelectOneAnyLevelEntityIfNotSelected("p", out _));
        Assert.False(cancelled.TrySelectOneTopLevelEntityIfNotSelected("p", out _));
        Assert.False(cancelled.TrySelectAnyLevelEntitiesIfNotSelected("p", out _));
        Assert.False(cancelled.TrySelectTopLevelEntitiesIfNotSelected("p", out _));
    }

    /// <summary>
    /// A new manager per case, each with exactly one queued pick, so a prompt can succeed once.
    /// </summary>
    private static SelectionSetManagerCookie Manager(SelectionItem[] preSelection)
    {
        var manager = new SelectionSetManagerCookie { PreSelection = new SelectionSet(preSelection) };
        manager.Picks.Enqueue(Picked);
        return manager;
    }
}
