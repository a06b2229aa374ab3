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
    public List<string> Screens => ("\n" + Output).Split("\nscreen ").Skip(1).ToList();

    /// <summary>The lines of the last screen printed.</summary>
    public List<string> Screen => Screens.LastOrDefault()?.Split('\n').Skip(1).ToList() ?? new List<string>();

    public bool Shows(string name) => Screen.Any(l => l.Trim() == name || l.Trim().StartsWith(name + " "));
    public string Line(string name) => Screen.First(l => l.Trim() == name || l.Trim().StartsWith(name + " ")).Trim();
    public (float x, float y) Position(string name) => Points(Line(name)).First();

    public int Count(string text) => Regex.Matches(Output, Regex.Escape(text)).Count;

    /// <summary>The neurons on the last screen: where they stand and their animator's state.</summary>
    public List<(float x, float y, string anim)> Neurons => NeuronsOn(string.Join('\n', Screen));

    public List<(float x, float y, string anim)> NeuronsOn(string screen) => screen.Split('\n').Where(l => l.StartsWith("Neuron(Clone) "))
        .Select(l => (Points(l).First().x, Points(l).First().y, l.Substring(l.IndexOf(" anim ") + 6))).ToList();

    public static string At(float x, float y) => string.Create(CultureInfo.InvariantCulture, $"{x} {y}");

    public static float Distance((float x, float y) a, (float x, float y) b) => MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));

    /// <summary>From the menu into the game scene.</summary>
    public static IEnumerable<string> Start() => new[] { "click PlayButton", "wait 1.2" };

    /// <summary>A drag from one point to another, released there.</summary>
    public static IEnumerable<string> Drag((float x, float y) from, (float x, float y) to) =>
        new[] { "down " + At(from.x, from.y), "move " + At(to.x, to.y), "up " + At(to.x, to.y) };

    /// <summary>
    /// Links neurons from the current one (where the last cyan link ends, or the player), each time to the
    /// nearest Neutral neuron within 3.5 of the player or of a claimed neuron, until the event memory's
    /// prompt shows or no such neuron is left.
    /// </summary>
    public IEnumerable<string> ClaimUntilPrompt(int most = 12)
    {
        for (int i = 0; i < most; i++)
        {
            yield return "wait 2";
            yield return "screen";
            if (Shows("EventMemoryPrompt(Clone)")) yield break;
            var link = Screen.LastOrDefault(l => l.StartsWith("Line(Clone) (0, 0) line cyan"));
            var current = link == null ? (0f, 0f) : Points(link).Last();
            var lights = Neurons.Where(n => n.anim == "isBlue").Select(n => (n.x, n.y)).Append((0f, 0f)).ToList();
            var targets = Neurons.Where(n => n.anim == "isNeutral" && lights.Any(l => Distance((n.x, n.y), l) < 3.5f)).Select(n => (n.x, n.y)).ToList();
            if (targets.Count == 0) yield break;
            var target = targets.OrderBy(t => Distance(t, current)).First();
            foreach (var command in Drag(current, target)) yield return command;
            yield return "wait " + string.Create(CultureInfo.InvariantCulture, $"{Math.Clamp(Distance(current, target) / 3, 1, 5) + 0.1f}");
        }
        yield return "screen";
    }

    static IEnumerable<(float x, float y)> Points(string line) => Regex.Matches(line, @"\((\S+), (\S+)\)").Select(m =>
        (float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture), float.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture)));
}
