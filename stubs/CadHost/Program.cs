// Stand-in for the CAD host (AutoCAD, nanoCAD or BricsCAD): it loads the Galmeria plug-in through its start,
// opens the project folder given on the command line and reads typed lines as the CAD's command line would.
// Each line is one VCS command, sent to the handler that the container creates for its command type; the
// handler's result and then the branches and commits are printed, as the program's VCS panel shows them.
using Autofac;
using Galmeria;
using Galmeria.Collaboration.Server.Shared;
using Galmeria.Collaboration.VCS;
using Galmeria.ModelsRepository;
using Galmeria.RepositoryCommands.Base;
using Galmeria.RepositoryCommands.Handlers.Base;
using Galmeria.RepositoryCommands.VCS.Content;
using Galmeria.RepositoryCommands.VCS.Handlers.Content;

if (args.Length != 1)
{
    Console.Error.WriteLine("usage: CadHost <project folder>");
    return 2;
}

await using var plugin = new GalmeriaPlugin();
plugin.Initialize();

await using (var project = plugin.OpenProject(args[0]))
{
    Console.WriteLine($"Project opened: {Path.GetFullPath(args[0])}");
    while (Console.ReadLine() is { } line)
    {
        if (string.IsNullOrWhiteSpace(line))
        {
            continue;
        }

        // Here the first space separates the command name from everything after it. At an AutoCAD
        // command prompt, by contrast, a space acts as Enter and ends the typed input.
        var words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        var argument = words.Length > 1 ? words[1].Trim() : string.Empty;
        try
        {
            var result = words[0] switch
            {
                "server" => Handle<EmptyOutput, SetServerConfigurationCommand>(project, new SetServerConfigurationCommand(new ServerConfiguration(argument)), Done),
                "commit" => Handle<EmptyOutput, CreateCommitCommand>(project, new CreateCommitCommand(argument), Done),
                "commit-in-new-branch" => Handle<EmptyOutput, CreateCommitInNewBranchCommand>(project,
                    new CreateCommitInNewBranchCommand(Rest(argument), argument.Split(' ')[0]), Done),
                "checkout" => Handle<EmptyOutput, CheckoutCommand>(project, new CheckoutCommand(new CommitId(argument)), Done),
                "merge" => Handle<bool, MergeCommand>(project, new MergeCommand(new CommitId(argument)),
                    merged => merged ? "merged" : "not merged"),
                "pull" => Handle<VcsCommandResult, PullCommand>(project, new PullCommand(), Describe),
                "push-all" => Handle<VcsCommandResult, PushAllCommand>(project, new PushAllCommand(), Describe),
                "push" => Handle<VcsCommandResult, PushSelectedCommitCommand>(project, new PushSelectedCommitCommand(new CommitId(argument)), Describe),
                "rename-branch" => Handle<EmptyOutput, RenameBranchCommand>(project,
                    new RenameBranchCommand(new BranchId(argument.Split(' ')[0]), Rest(argument)), Done),
                "strip" => Handle<IFallibleCommandOutput<EmptyOutput>, StripCommand>(project,
                    new StripCommand(new CommitId(argument)),
                    output => output.IsSuccess ? "done" : output.ErrorMessage),
                _ => null
            };
            // An unknown word prints this list of commands, whereas AutoCAD answers an unknown
            // command with an "Unknown command" message.
            if (result is null)
            {
                Console.WriteLine("Commands: server <folder> | commit <message> | commit-in-new-branch <branch> <message> | " +
                                  "checkout <commit> | merge <commit> | pull | push-all | push <commit> | " +
                                  "rename-branch <branch id> <name> | strip <commit>");
                continue;
            }

            Console.WriteLine(result);
        }
        catch (Exception e) when (e is ArgumentException or InvalidOperationException)
        {
            Console.WriteLine($"error: {e.Message}");
        }

        PrintHistory(project.Resolve<IConcurrentRepository>().ReadVcsHistory());
    }
}

Console.WriteLine("Project closed");
return 0;

static string Handle<TOutput, TCommand>(ILifetimeScope project, TCommand command, Func<TOutput, string> describe)
    where TCommand : IRepositoryCommand<TOutput> =>
    project.Resolve<IConcurrentRepositoryCommandHandler<TOutput, TCommand>>().TryHandle(command, out var output)
        ? describe(output!)
        : "not handled";

static string Done(EmptyOutput output) => "done";

static string Describe(VcsCommandResult result) => result.Success ? "done" : result.Message;

static string Rest(string argument) => argument.Split(' ', 2) is [_, var rest] ? rest.Trim() : string.Empty;

static void PrintHistory(VcsHistory history)
{
    Console.WriteLine("  branches:");
    foreach (var branch in history.Branches)
    {
        Console.WriteLine($"    {branch.Id} {branch.Name}{(branch.Id == history.CurrentBranch ? " (current)" : "")}");
    }

    Console.WriteLine("  commits:");
    foreach (var commit in history.Commits)
    {
        var branch = history.Branches.FirstOrDefault(b => b.Id == commit.Branch)?.Name ?? commit.Branch.Value;
        Console.WriteLine($"  {(commit.Id == history.CurrentCommit ? "*" : " ")} {commit.Id} [{branch}] " +
                          $"{(commit.Pushed ? "pushed" : "local")} parents: {string.Join(",", commit.Parents)} " +
                          $"\"{commit.Message}\"");
    }
}
