/*
 * Drives the version-control commands end to end through a VcsProject, which sends each command to
 * the handler its project scope resolves and reads history back from the repository. Each test
 * builds its own project on temporary folders, commits object values, sends commands, and then
 * checks the resulting history, object values or result messages. Tests that need a server point
 * one or two projects at the same server folder, so a push from one is visible to a pull from the
 * other.
 */
using System.Text.Json.Nodes;
using Galmeria.Collaboration.VCS;
using Galmeria.RepositoryCommands.Base;
using Galmeria.RepositoryCommands.VCS.Content;
using Galmeria.RepositoryCommands.VCS.Handlers.Content;

namespace Galmeria.Tests;

public sealed class VcsCommandTests
{
    [Fact]
    public async Task CreateCommitRecordsParentMessageAndObjectsThroughItsLoggingProxy()
    {
        await using var project = new VcsProject();
        // Each Commit writes the object wall first, so first holds wall=1 and second holds wall=2.
        var first = project.Commit("first", "wall", "1");
        var second = project.Commit("second", "wall", "2");

        var commit = project.Find(second);
        Assert.Equal([first], commit.Parents);
        Assert.Equal("second", commit.Message);
        Assert.Equal("2", commit.Objects["wall"]);
        Assert.False(project.History.HasUncommittedChanges);
        // The project's log sink keeps every rendered message; this finds the one recording
        // TryHandle of the create-commit handler returning True.
        Assert.Contains(project.Log, l => l.Contains("ConcurrentCreateCommitCommandHandler.TryHandle") && l.Contains("returns True"));
    }

    [Fact]
    public async Task CheckoutBringsTheCommitsObjectsBack()
    {
        await using var project = new VcsProject();
        var first = project.Commit("first", "wall", "1");
        project.Commit("second", "wall", "2");

        // Checking out first must restore wall from 2 back to 1 and move the current commit
        // pointer back.
        project.Send<EmptyOutput, CheckoutCommand>(new CheckoutCommand(first));

        Assert.Equal("1", project.Read("wall"));
        Assert.Equal(first, project.History.CurrentCommit);
    }

    [Fact]
    public async Task CreateCommitInNewBranchStartsTheBranchFromTheCurrentCommit()
    {
        await using var project = new VcsProject();
        var first = project.Commit("first");

        // The command takes the commit message and then the branch name; the new commit's parent
        // is the current commit, first.
        project.Send<EmptyOutput, CreateCommitInNewBranchCommand>(new CreateCommitInNewBranchCommand("second", "feature"));

        var history = project.History;
        var commit = project.Find(history.CurrentCommit!.Value);
        Assert.Equal([first], commit.Parents);
        Assert.Equal("feature", history.Branches.Single(b => b.Id == commit.Branch).Name);
        Assert.Equal(commit.Branch, history.CurrentBranch);
        // The new commit sits on a different branch from its parent, so a branch was created
        // rather than reused.
        Assert.NotEqual(project.Find(first).Branch, commit.Branch);
    }

    [Fact]
    public async Task MergeJoinsBothLinesOfHistory()
    {
        await using var project = new VcsProject();
        var first = project.Commit("first", "wall", "1");
        // door is written uncommitted so that it goes into the feature commit, and checking out
        // first leaves main without it.
        project.Write("door", "1");
        project.Send<EmptyOutput, CreateCommitInNewBranchCommand>(new CreateCommitInNewBranchCommand("door", "feature"));
        var feature = project.History.CurrentCommit!.Value;
        project.Send<EmptyOutput, CheckoutCommand>(new CheckoutCommand(first));
        var main = project.Commit("wall", "wall", "2");

        // Merge returns true here because the two lines change different objects: main changes
        // wall and feature adds door.
        Assert.True(project.Send<bool, MergeCommand>(new MergeCommand(feature)));

        var merge = project.Find(project.History.CurrentCommit!.Value);
        // Parents are ordered current commit first and merged commit second, and the merge commit
        // stays on main's branch.
        Assert.Equal([main, feature], merge.Parents);
        Assert.Equal(project.Find(main).Branch, merge.Branch);
        Assert.Equal("2", merge.Objects["wall"]);
        Assert.Equal("1", merge.Objects["door"]);
    }

    [Fact]
    public async Task MergeCannotMergeConflictingChangesOrAnAncestor()
    {
        await using var project = new VcsProject();
        var first = project.Commit("first", "wall", "1");
        var other = project.Commit("other", "wall", "2");
        // Going back to first and writing wall=3 on a new branch makes both other and mine change
        // wall away from 1.
        project.Send<EmptyOutput, CheckoutCommand>(new CheckoutCommand(first));
        project.Write("wall", "3");
        project.Send<EmptyOutput, CreateCommitInNewBranchCommand>(new CreateCommitInNewBranchCommand("mine", "feature"));
        var mine = project.History.CurrentCommit;

        // Both merges are refused: other changes wall to a different value, and first is already
        // an ancestor of mine; neither moves the current commit or touches the working value 3.
        Assert.False(project.Send<bool, MergeCommand>(new MergeCommand(other)));
        Assert.False(project.Send<bool, MergeCommand>(new MergeCommand(first)));
        Assert.Equal(mine, project.History.CurrentCommit);
        Assert.Equal("3", project.Read("wall"));
    }

    [Fact]
    public async Task PushAllSendsEveryLocalCommitAndAnotherProjectPullsThem()
    {
        await using var project = new VcsProject();
        // With no argument the server is the project's own temporary ServerFolder.
        project.SetServer();
        project.Commit("first");
        project.Send<EmptyOutput, CreateCommitInNewBranchCommand>(new CreateCommitInNewBranchCommand("second", "feature"));

        // A successful push reports true with an empty message, and afterwards every local commit
        // on both branches is marked pushed.
        Assert.Equal(new VcsCommandResult(true, ""), project.Send<VcsCommandResult, PushAllCommand>(new PushAllCommand()));
        Assert.All(project.History.Commits, c => Assert.True(c.Pushed));

        // The second project shares only the server folder, so its history has to come from the
        // pull.
        await using var other = new VcsProject(serverFolder: project.ServerFolder);
        other.SetServer();
        Assert.Equal(new VcsCommandResult(true, ""), other.Send<VcsCommandResult, PullCommand>(new PullCommand()));
        // Commits are compared in order by id and message, and each pulled commit must arrive
        // already marked as pushed.
        Assert.Equal(project.History.Commits, other.History.Commits, (a, b) => a.Id == b.Id && a.Message == b.Message && b.Pushed);
        Assert.Equal(project.History.Branches, other.History.Branches);
    }

    [Fact]
    public async Task PushSelectedCommitSendsOnlyItAndItsAncestors()
    {
        await using var project = new VcsProject();
        project.SetServer();
        var first = project.Commit("first");
        var second = project.Commit("second");
        var third = project.Commit("third");

        // Pushing second also sends first as its ancestor but leaves third local.
        project.Send<VcsCommandResult, PushSelectedCommitCommand>(new PushSelectedCommitCommand(second));

        Assert.True(project.Find(first).Pushed);
        Assert.True(project.Find(second).Pushed);
        Assert.False(project.Find(third).Pushed);
    }

    [Fact]
    public async Task RenameBranchRenamesItById()
    {
        await using var project = new VcsProject();
        project.Commit("first");
        var branch = project.History.CurrentBranch!.Value;

        // Renaming goes by branch id, so the id read beforehand still finds the branch afterwards.
        project.Send<EmptyOutput, RenameBranchCommand>(new RenameBranchCommand(branch, "renamed"));

        Assert.Equal("renamed", project.History.Branches.Single(b => b.Id == branch).Name);
    }

    [Fact]
    public async Task StripRemovesTheCommitAndItsDescendants()
    {
        await using var project = new VcsProject();
        var first = project.Commit("first", "wall", "1");
        var second = project.Commit("second", "wall", "2");
        project.Commit("third", "wall", "3");

        // Strip reports through a fallible output; stripping second also removes third, its
        // descendant, and leaves first current with wall back at 1.
        var output = project.Send<IFallibleCommandOutput<EmptyOutput>, StripCommand>(new StripCommand(second));

        Assert.True(output.IsSuccess);
        Assert.Equal([first], project.History.Commits.Select(c => c.Id));
        Assert.Equal(first, project.History.CurrentCommit);
        Assert.Equal("1", project.Read("wall"));
    }

    [Fact]
    public async Task StripRefusesPushedCommitsAndUnsavedChanges()
    {
        await using var project = new VcsProject();
        project.SetServer();
        var pushed = project.Commit("pushed");
        project.Send<VcsCommandResult, PushAllCommand>(new PushAllCommand());
        var local = project.Commit("local");

        // pushed is already on the server, and the later write leaves unsaved changes, so each
        // strip fails with its own message and both commits remain.
        var nonlocal = project.Send<IFallibleCommandOutput<EmptyOutput>, StripCommand>(new StripCommand(pushed));
        project.Write("wall", "changed");
        var unsaved = project.Send<IFallibleCommandOutput<EmptyOutput>, StripCommand>(new StripCommand(local));

        Assert.Equal("Cannot strip the commit: the commit is already on the server.", nonlocal.ErrorMessage);
        Assert.Equal("Cannot strip the commit: there are uncommitted changes.", unsaved.ErrorMessage);
        Assert.Equal(2, project.History.Commits.Count);
    }

    [Fact]
    public async Task ServerErrorsBecomeFailedResults()
    {
        await using var project = new VcsProject();
        project.Commit("first");

        // No server has been set yet, so the push fails with a fixed message in its result.
        var notConfigured = project.Send<VcsCommandResult, PushAllCommand>(new PushAllCommand());
        // The server now points at a subfolder that was never created, so the pull fails with a
        // message saying it is not reachable.
        project.SetServer(Path.Combine(project.ServerFolder, "missing"));
        var unreachable = project.Send<VcsCommandResult, PullCommand>(new PullCommand());

        Assert.Equal(new VcsCommandResult(false, "No collaboration server is configured."), notConfigured);
        Assert.False(unreachable.Success);
        Assert.Contains("is not reachable", unreachable.Message);
    }

    [Fact]
    public async Task PushOfABranchNameTakenOnTheServerFailsAndLeavesTheCommitsLocal()
    {
        await using var project = new VcsProject();
        project.SetServer();
        project.Commit("first");
        project.Send<VcsCommandResult, PushAllCommand>(new PushAllCommand());
        // The second project commits on its own default branch, also named main, so its push
        // clashes with the name already on the server.
        await using var other = new VcsProject(serverFolder: project.ServerFolder);
        other.SetServer();
        other.Commit("other main");

        var result = other.Send<VcsCommandResult, PushAllCommand>(new PushAllCommand());

        Assert.Equal(new VcsCommandResult(false,
            "Branches with the names 'main' already exist on the remote server. Rename your branch."), result);
        // After the refused push, the single commit of other is still not marked pushed.
        Assert.False(other.History.Commits.Single().Pushed);
    }

    [Fact]
    public async Task PullOfANewerSchemaGivesTheIncompatibleVersionMessage()
    {
        await using var project = new VcsProject();
        project.SetServer();
        project.Commit("first");
        project.Send<VcsCommandResult, PushAllCommand>(new PushAllCommand());
        // The server repository is stored as JSON; raising its SchemaVersion field to 2 makes the
        // next pull meet a newer format.
        var file = Path.Combine(project.ServerFolder, "server-repository.json");
        var server = JsonNode.Parse(File.ReadAllText(file))!;
        server["SchemaVersion"] = 2;
        File.WriteAllText(file, server.ToJsonString());

        var result = project.Send<VcsCommandResult, PullCommand>(new PullCommand());

        Assert.False(result.Success);
        Assert.StartsWith("The server repository was written by a newer version", result.Message);
    }

    [Fact]
    public async Task ReopenedProjectKeepsItsHistory()
    {
        await using var project = new VcsProject();
        project.SetServer();
        project.Commit("first", "wall", "1");
        project.Send<VcsCommandResult, PushAllCommand>(new PushAllCommand());
        // The state mixes a pushed commit, a local commit and an unsaved write of 3, and reopening
        // must keep each of them.
        project.Commit("second", "wall", "2");
        project.Write("wall", "3");
        var before = project.History;

        // Reopening disposes the project scope and opens the same folder again with the same
        // plug-in.
        await project.ReopenAsync();

        var after = project.History;
        Assert.Equal(before.Commits.Select(c => (c.Id, c.Message, c.Pushed, c.Parents.Count)),
            after.Commits.Select(c => (c.Id, c.Message, c.Pushed, c.Parents.Count)));
        Assert.Equal(before.Branches, after.Branches);
        Assert.Equal(before.CurrentCommit, after.CurrentCommit);
        Assert.Equal("3", project.Read("wall"));
        // The unsaved write of 3 still counts as an uncommitted change after reopening.
        Assert.True(after.HasUncommittedChanges);
    }
}
