/*
 * Holds a plug-in and one open project scope for the tests: commands are resolved to handlers from
 * that scope, objects are read and written through its repository, and history is read fresh on
 * each access. The class is also the Serilog sink, so every rendered log message lands in Log.
 * ReopenAsync replaces the scope, which is why _project is not readonly.
 */
using Autofac;
using Galmeria.Collaboration.Server.Shared;
using Galmeria.Collaboration.VCS;
using Galmeria.ModelsRepository;
using Galmeria.RepositoryCommands.Base;
using Galmeria.RepositoryCommands.Handlers.Base;
using Galmeria.RepositoryCommands.VCS.Content;
using Serilog.Core;
using Serilog.Events;

namespace Galmeria.Tests;

/// <summary>
/// A project opened through the plug-in's start, with the commands sent to the container's handlers.
/// </summary>
internal sealed class VcsProject : IAsyncDisposable, ILogEventSink
{
    private readonly GalmeriaPlugin _plugin = new();
    private ILifetimeScope _project;

    public VcsProject(string? folder = null, string? serverFolder = null)
    {
        Folder = folder ?? Directory.CreateTempSubdirectory().FullName;
        ServerFolder = serverFolder ?? Directory.CreateTempSubdirectory().FullName;
        // With the minimum level at Debug, messages from Debug upward reach Log.
        _plugin.Initialize(new Serilog.LoggerConfiguration().MinimumLevel.Debug().WriteTo.Sink(this).CreateLogger());
        _project = _plugin.OpenProject(Folder);
    }

    public string Folder { get; }

    public string ServerFolder { get; }

    public List<string> Log { get; } = [];

    public VcsHistory History => _project.Resolve<IConcurrentRepository>().ReadVcsHistory();

    public TOutput Send<TOutput, TCommand>(TCommand command) where TCommand : IRepositoryCommand<TOutput>
    {
        // The test fails if the handler declines the command, so callers only ever receive the
        // output of a handled command.
        Assert.True(_project.Resolve<IConcurrentRepositoryCommandHandler<TOutput, TCommand>>()
            .TryHandle(command, out var output));
        return output!;
    }

    public void SetServer(string? folder = null) =>
        Send<EmptyOutput, SetServerConfigurationCommand>(
            new SetServerConfigurationCommand(new ServerConfiguration(folder ?? ServerFolder)));

    public CommitId Commit(string message, string? objectId = null, string? value = null)
    {
        if (objectId is not null)
        {
            Write(objectId, value!);
        }

        Send<EmptyOutput, CreateCommitCommand>(new CreateCommitCommand(message));
        // The id of the new commit is read back as the current commit once the create-commit
        // command has run.
        return History.CurrentCommit!.Value;
    }

    public void Write(string objectId, string value) =>
        _project.Resolve<IConcurrentRepository>().TryExecuteWriteTransaction(w => w.SetObject(objectId, value));

    public string? Read(string objectId)
    {
        string? value = null;
        // Reading goes through a write transaction, and value stays null when the object is not
        // found.
        _project.Resolve<IConcurrentRepository>().TryExecuteWriteTransaction(w => w.TryGetObject(objectId, out value));
        return value;
    }

    public VcsCommit Find(CommitId id) => History.Commits.Single(c => c.Id == id);

    public async Task ReopenAsync()
    {
        // The old scope is disposed before the folder is opened again.
        await _project.DisposeAsync();
        _project = _plugin.OpenProject(Folder);
    }

    public void Emit(LogEvent logEvent) => Log.Add(logEvent.RenderMessage());

    public async ValueTask DisposeAsync()
    {
        // The scope is released before the plug-in that opened it.
        await _project.DisposeAsync();
        await _plugin.DisposeAsync();
    }
}
