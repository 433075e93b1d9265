using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// One phone: the game built by its start, driven by typed commands on a clock the test sets.
public class Phone
{
    public readonly string folder;
    private readonly StringWriter _output = new StringWriter();

    public Phone(string folder = null)
    {
        this.folder = folder ?? Path.Combine(Path.GetTempPath(), "duel-test-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("NEARBY_FOLDER", Path.Combine(this.folder, "nearby"));
        Console.SetOut(_output);
        Program.Build(this.folder);
    }

    public string output => _output.ToString();
    public string screen => PlayerLoop.Show();

    public void Wait(float seconds)
    {
        for (float t = 0; t < seconds; t += PlayerLoop.FRAME_TIME) PlayerLoop.Frame(PlayerLoop.FRAME_TIME);
    }

    // A command, then a frame to act on it.
    public Phone Do(params string[] commands)
    {
        foreach (var command in commands)
        {
            PlayerLoop.Command(command);
            PlayerLoop.Frame(PlayerLoop.FRAME_TIME);
        }
        return this;
    }

    // Runs frames until the condition holds, for the other side's sockets to answer in real time.
    public bool Until(Func<bool> condition, double seconds = 5)
    {
        var clock = Stopwatch.StartNew();
        while (!condition() && clock.Elapsed.TotalSeconds < seconds)
        {
            PlayerLoop.Frame(PlayerLoop.FRAME_TIME);
            Thread.Sleep(5);
        }
        return condition();
    }

    // From the intro to the menu, with a saved name.
    public Phone ToMenu(string name = "Calamity")
    {
        Wait(2.5f);
        Do("type Name " + name, "press Continue");
        Wait(0.5f);
        Do("press Continue");
        Wait(0.5f);
        return this;
    }
}
