using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// The game keeps its singletons in statics: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the example's start as a user would, seeded, with commands from a script that may read what the
/// host has printed so far before it types the next one.
/// </summary>
sealed class Game : TextReader
{
    readonly StringWriter printed = new StringWriter(), logged = new StringWriter();
    IEnumerator<string> commands;

    public string Output => printed.ToString();
    public string Log => logged.ToString();

    public static Game Play(int seed, Func<Game, IEnumerable<string>> script)
    {
        var game = new Game();
        game.commands = script(game).GetEnumerator();
        var (input, output, error) = (Console.In, Console.Out, Console.Error);
        Console.SetIn(game);
        Console.SetOut(game.printed);
        Console.SetError(game.logged);
        try { Program.Main(new[] { seed.ToString() }); }
        finally
        {
            Console.SetIn(input);
            Console.SetOut(output);
            Console.SetError(error);
        }
        return game;
    }

    public override string ReadLine() => commands.MoveNext() ? commands.Current : null;

    /// <summary>Each screen printed, from its scene's name on.</summary>
    public List<string> Screens => Output.Split("screen ").Skip(1).ToList();

    /// <summary>The lines of the last screen printed.</summary>
    public List<string> Screen => Output.Substring(Output.LastIndexOf("screen ", StringComparison.Ordinal)).Split('\n').Skip(1).Select(l => l.TrimEnd()).ToList();

    public bool Shows(string name) => Screen.Any(l => l.Trim() == name || l.Trim().StartsWith(name + " "));
    public string Line(string name) => Screen.First(l => l.Trim() == name || l.Trim().StartsWith(name + " ")).Trim();
    public int Count(string text) => Regex.Matches(Output, Regex.Escape(text)).Count;

    /// <summary>The neurons on the last screen: where they stand and their animator's state.</summary>
    public List<(float x, float y, string anim)> Neurons => Screen
        .Select(l => Regex.Match(l, @"^Neuron\(Clone\) \((\S+), (\S+)\) anim (.*)$")).Where(m => m.Success)
        .Select(m => (float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture), float.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture), m.Groups[3].Value))
        .ToList();

    public static string At(float x, float y) => string.Create(CultureInfo.InvariantCulture, $"{x} {y}");

    public static float Distance((float x, float y) a, (float x, float y) b) => MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));

    /// <summary>From the menu into the game scene.</summary>
    public static IEnumerable<string> Start() => new[] { "click PlayButton", "wait 1.2" };

    /// <summary>A drag from one point to another, released there.</summary>
    public static IEnumerable<string> Drag((float x, float y) from, (float x, float y) to) =>
        new[] { "down " + At(from.x, from.y), "move " + At(to.x, to.y), "up " + At(to.x, to.y) };

    /// <summary>
    /// Links neurons from the player outwards, each time to the Neutral neuron within its light nearest to
    /// the current one, until the event memory's prompt shows or no such neuron is left.
    /// </summary>
    public IEnumerable<string> ClaimUntilPrompt(int most = 12)
    {
        (float x, float y) current = (0, 0);
        for (int i = 0; i < most && !Shows("EventMemoryPrompt(Clone)"); i++)
        {
            yield return "wait 2";
            yield return "screen";
            var target = Neurons.Where(n => n.anim == "isNeutral" && Distance((n.x, n.y), (0, 0)) < 3.5f)
                .OrderBy(n => Distance((n.x, n.y), current)).Select(n => ((float x, float y)?)(n.x, n.y)).FirstOrDefault();
            if (target == null) yield break;
            foreach (var command in Drag(current, target.Value)) yield return command;
            yield return "wait " + string.Create(CultureInfo.InvariantCulture, $"{Math.Clamp(Distance(current, target.Value) / 3, 1, 5) + 0.1f}");
            yield return "screen";
            if (Neurons.Any(n => (n.x, n.y) == target.Value && n.anim == "isBlue")) current = target.Value;
        }
    }
}
