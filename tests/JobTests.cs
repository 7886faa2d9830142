using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>One short test a job of shared/JOBS.md, started as its user starts it.</summary>
public class JobTests : GameTest
{
    [Fact]
    public void Launch_OpensTheGameAndSavesTheBundledSheet()
    {
        Start();
        Assert.Equal("Game", Engine.ActiveSceneName);
        Assert.StartsWith("CargoInitialPrice", PlayerPrefs.GetString("Config").Split('\n')[0].Trim());
    }
}
