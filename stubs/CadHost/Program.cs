// Stand-in for the CAD host (AutoCAD, nanoCAD or BricsCAD): it loads the Galmeria plug-in through its start,
// opens the project folder given on the command line and reads typed lines as the CAD's command line would.
using Galmeria;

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

        Console.WriteLine($"Unknown command: {line}");
    }
}

Console.WriteLine("Project closed");
return 0;
