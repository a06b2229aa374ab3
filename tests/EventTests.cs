/*
 * Tests the event memory with a seed that draws it after three claims. The scripts claim neurons
 * until the prompt appears, wait for the camera, start the maze and drag a trace through it. The
 * trace either goes around the wall to End or runs into the wall. The tests check the prompt and
 * maze screens, the success or failure dialogue, the claimed neuron counts and which memory image
 * comes next.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>Event memories: the prompt and the maze (E1), a trace to the end (E2), a trace into the wall (E3).</summary>
public class EventTests
{
    // With seed 49, a capture after three claimed neurons draws the event memory, and a later one draws it again.
    const int EventSeed = 49;

    /// <summary>Claims neurons until the prompt shows, then, once the camera has settled, starts the maze.</summary>
    static IEnumerable<string> Maze(Game g, float seconds = 5) =>
        g.ClaimUntilPrompt().Concat(new[] { "wait " + seconds, "click StartButton", "screen" });

    /// <summary>The maze, traced from Start to End, around the wall or into it.</summary>
    static IEnumerable<string> Memory(Game g, bool aroundTheWall)
    {
        foreach (var command in Maze(g)) yield return command;
        // The script reaches this line only after the host has consumed the maze's screen command,
        // so Start and End are read from the maze as printed.
        var (start, end) = (g.Position("Start"), g.Position("End"));
        yield return "down " + Game.At(start.x, start.y);
        // Both traces first rise 2 above Start. Around the wall, the trace crosses to 2 above End
        // before the release on End. Into the wall, it heads to the point halfway between Start
        // and End at Start's height.
        yield return "move " + Game.At(start.x, start.y + 2);
        yield return "move " + (aroundTheWall ? Game.At(end.x, end.y + 2) : Game.At((start.x + end.x) / 2, start.y));
        yield return "wait 0.1";
        yield return "up " + Game.At(end.x, end.y);
        yield return "screen";
    }

    /// <summary>
    /// Counts the claimed neurons: lines for neuron clones whose animator state is isBlue.
    /// </summary>
    static int Claimed(string screen) => screen.Split('\n').Count(l => l.StartsWith("Neuron(Clone)") && l.EndsWith("isBlue"));

    [Fact]
    public void E1_a_capture_brings_the_prompt_whose_button_lays_the_maze_at_the_camera()
    {
        // Longer than the bad memory's longest pause.
        var game = Game.Play(EventSeed, g => Game.Start().Concat(Maze(g, 8)));
        // The prompt screen is the one printed by ClaimUntilPrompt just before it stopped
        // claiming.
        var prompt = game.Screens.First(s => s.Contains("EventMemoryPrompt(Clone)"));
        Assert.Contains("\nEventMemoryPrompt(Clone)\n  StartButton button\n", prompt);
        Assert.Equal(3, Claimed(prompt));
        Assert.DoesNotContain("Line(Clone) (", prompt);
        Assert.Contains("sound SFX EventMemoryFound", game.Output);
        // The bad memory spreads only while playing: not while the prompt waits.
        Assert.DoesNotContain("EnemyPlotted", game.Output.Substring(game.Output.LastIndexOf("EventMemoryFound")));
        // The button's click sound must be the last line printed before the maze screen.
        Assert.Contains("sound SFX ButtonClick\nscreen ", game.Output);

        // Lines are trimmed so that indented children compare by their text alone.
        var maze = game.Screen.Select(l => l.Trim()).ToList();
        Assert.DoesNotContain("EventMemoryPrompt(Clone)", maze);
        Assert.DoesNotContain(maze, l => l.StartsWith("BrainPower"));
        Assert.Contains("MazeTracer (0, 0) line white (0, 0) (0, 0)", maze);
        Assert.Contains("Global Light (0, 0) light radius 1 intensity 1", maze);
        var (camera, start) = (game.Position("Main Camera"), game.Position("Start"));
        // After 8 seconds the camera has settled, and Start must lie within 0.02 of the point 3
        // units left of the camera.
        Assert.True(Game.Distance((camera.x - 3, camera.y), start) < 0.02f);
        Assert.True(game.Shows("End") && game.Shows("Wall"));
    }

    [Fact]
    public void E2_a_trace_to_the_end_makes_the_link_and_shows_the_memory_then_the_next_one()
    {
        // One second after the first trace, the memory must show; 4 seconds later it must be gone.
        // ClaimUntilPrompt then carries on claiming until the prompt returns for a second trace.
        var game = Game.Play(EventSeed, g => Game.Start().Concat(Memory(g, aroundTheWall: true))
            .Concat(new[] { "wait 1", "screen", "wait 4", "screen" }).Concat(Memory(g, aroundTheWall: true)).Concat(new[] { "wait 0.3", "screen" }));
        Assert.Equal(2, game.Count("sound SFX EventMemorySuccess"));
        var prompt = game.Screens.First(s => s.Contains("EventMemoryPrompt(Clone)"));
        var back = game.Screens.First(s => s.Contains("Dialogue text \"Memory 1 comes back.\""));
        // A successful trace claims exactly one more neuron than the prompt screen shows.
        Assert.Equal(Claimed(prompt) + 1, Claimed(back));
        Assert.Contains("  MemoryImage image memory1 anim memory=0\n", back);
        Assert.Contains("Global Light (0, 0) light radius 1 intensity 0.2\n", back);
        Assert.Contains("  BrainPower slider", back);
        Assert.Contains("Line(Clone) (0, 0) line cyan", back);
        Assert.DoesNotContain("Maze(Clone)", back);
        // The screen right after the memory screen is the one taken 4 seconds later, by which time
        // the image has gone.
        Assert.DoesNotContain("MemoryImage", game.Screens[game.Screens.IndexOf(back) + 1]);
        // The second success moves on to the next memory: image memory2 with animator value
        // memory=1.
        Assert.Contains("  MemoryImage image memory2 anim memory=1\n", game.Screens[^1]);
    }

    [Fact]
    public void E3_a_trace_into_the_wall_fails_and_leaves_the_same_memory_for_next_time()
    {
        var game = Game.Play(EventSeed, g => Game.Start().Concat(Memory(g, aroundTheWall: false))
            .Concat(new[] { "wait 1.5", "screen" }).Concat(Memory(g, aroundTheWall: true)).Concat(new[] { "wait 0.3", "screen" }));
        // Only the trace into the wall fails; the second, around-the-wall trace must succeed.
        Assert.Equal(1, game.Count("sound SFX EventMemoryFailed"));
        var prompt = game.Screens.First(s => s.Contains("EventMemoryPrompt(Clone)"));
        var failed = game.Screens.First(s => s.Contains("Dialogue text \"You Failed To Remember The Memory\""));
        // A failed trace claims nothing, so the claimed count stays as it was on the prompt
        // screen.
        Assert.Equal(Claimed(prompt), Claimed(failed));
        Assert.Contains("Global Light (0, 0) light radius 1 intensity 0.2\n", failed);
        Assert.DoesNotContain("Maze(Clone)", failed);
        Assert.DoesNotContain("MemoryImage", failed);
        // After a failure, the next successful trace still shows the first memory.
        Assert.Contains("  MemoryImage image memory1 anim memory=0\n", game.Screens[^1]);
    }
}
