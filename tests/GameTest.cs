using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test is a new launch of the example's scene with empty prefs and an empty cloud; the
/// engine's and stand-ins' prints are kept in Output.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly StringWriter Output = new StringWriter();
    readonly TextWriter console = Console.Out;

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS", null);
        Environment.SetEnvironmentVariable("SAVEDGAMES", Directory.CreateTempSubdirectory().FullName);
        Environment.SetEnvironmentVariable("WEB_ORIGIN", "http://127.0.0.1:9");
        Host.Clear();
        PlayerPrefs.DeleteAll();
        Console.SetOut(Output);
        Launch();
    }

    /// <summary>Ends this launch and starts the scene again, keeping prefs and cloud.</summary>
    protected void Launch()
    {
        Host.Clear();
        Scene.Build();
        Host.Frame();
    }

    protected static T Find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    protected static void Click(string target, string arg = null)
    {
        Program.Click(target, arg);
    }

    /// <summary>The text of the active Text of that name, or null when none is shown.</summary>
    protected static string Shown(string name)
    {
        return UnityEngine.Object.FindObjectsOfType<Text>().FirstOrDefault(t => t.name == name)?.text;
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Exception[] errors = Host.Errors.ToArray();
        Host.Clear();
        Assert.Empty(errors);
    }
}
