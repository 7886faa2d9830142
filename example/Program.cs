using System;
using System.IO;

/// <summary>
/// Starts the game as Unity would, with the data folder given (or one in the user's home) and the
/// address that web requests go to (a closed port when none is given), and plays the commands read
/// from standard input until it ends.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string dataFolder = args.Length > 0 ? args[0] : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".bots-idle-game");
        var host = new Host(dataFolder);
        if (args.Length > 1)
        {
            host.Network = args[1];
        }
        host.Start();
        string line;
        while ((line = Console.In.ReadLine()) != null)
        {
            host.Execute(line);
        }
        host.Close();
        return 0;
    }
}
