using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test plays the game as the example does: a new data folder, the loading scene, then the
/// example's commands. No script may throw along the way.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string folder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    protected readonly List<string> output = new List<string>();
    protected Host host;

    protected GameTest()
    {
        Engine.Output = output.Add;
    }

    protected GameDataModel Data => GameHandler.instance.GameDataInHandler;

    /// <summary>Starts the game (again) on this test's data folder.</summary>
    protected void Start()
    {
        host = new Host(folder);
        host.Start();
    }

    /// <summary>Closes the app, as at the end of the example's input.</summary>
    protected void Close()
    {
        host.Close();
    }

    protected void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            host.Execute(command);
        }
    }

    /// <summary>The text that `show` prints for the object at path.</summary>
    protected string Text(string path)
    {
        string line = Host.Show(path).FirstOrDefault(l => l.StartsWith(path + ": "));
        return line?.Substring(path.Length + 2);
    }

    protected T Component<T>(string path) where T : Component
    {
        return Host.Find(path).GetComponent<T>();
    }

    public void Dispose()
    {
        Engine.Quit();
        Assert.True(Engine.ExceptionCount == 0, string.Join("\n", output));
        if (Directory.Exists(folder))
        {
            Directory.Delete(folder, true);
        }
    }
}
