/*
 * Drives the game scene through Game.Play, which takes a seed and a function from the running game
 * to a command script, then checks the screens, sound output and log that the run records. Scripts
 * are lazy iterators, so a helper such as FirstTry reads g.Neurons only once the commands before
 * that read have been pulled, and it can aim its drag at the live layout. The seed fixes the
 * random outcomes: LinkSeed and FailSeed decide whether the first capture links, and seed 1 serves
 * the layout checks. Each test indexes Screens by the order of its "screen" commands.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>The game scene's jobs, G1 to G9, and the player's editor menu (T2).</summary>
public class GameTests
{
    // With seed 3 the first capture links the neuron; with seed 10 it fails.
    const int LinkSeed = 3, FailSeed = 10;

    /// <summary>
    /// Expected spawn centres, in the same order as game.Neurons, because G1 pairs the two lists
    /// with Zip.
    /// </summary>
    static readonly (float x, float y)[] SpawnPoints =
    {
        (-2.5f, 2.5f), (0, 2.5f), (2.5f, 2.5f), (-2.5f, 0), (2.5f, 0), (-2.5f, -2.5f),
        (0, -2.5f), (2.5f, -2.5f), (-5, 0), (5, 2.5f), (5, 0), (5, -2.5f)
    };

    /// <summary>Into the game; once the player's light has grown, a drag from the player to the Neutral neuron nearest to it.</summary>
    static IEnumerable<string> FirstTry(Game g, List<(float x, float y)> target)
    {
        // The target list is filled only when the caller pulls past this "screen", so the Neurons
        // read below sees the game after the light has grown.
        foreach (var command in Game.Start().Concat(new[] { "wait 2", "screen" })) yield return command;
        // Picks the Neutral neuron closest to the player at the origin; First throws if none is
        // Neutral, which would fail the test rather than skip the drag.
        var nearest = g.Neurons.Where(n => n.anim == "isNeutral").OrderBy(n => Game.Distance((n.x, n.y), (0, 0))).First();
        target.Add((nearest.x, nearest.y));
        foreach (var command in Game.Drag((0, 0), (nearest.x, nearest.y)).Append("screen")) yield return command;
    }

    /// <summary>
    /// Game.At writes "x y" while screen lines show "(x, y)", so the space becomes ", " to match;
    /// First throws when no neuron line starts at that point.
    /// </summary>
    static string Neuron((float x, float y) at, string screen) =>
        screen.Split('\n').First(l => l.StartsWith("Neuron(Clone) (" + Game.At(at.x, at.y).Replace(" ", ", ") + ")"));

    [Fact]
    public void G1_neurons_spawn_near_the_points_neutral()
    {
        var game = Game.Play(1, g => Game.Start().Append("screen"));
        var neurons = game.Neurons;
        Assert.Equal(12, neurons.Count);
        // Each neuron may sit up to 1.42 units from its spawn point, but not farther.
        Assert.All(neurons.Zip(SpawnPoints), pair => Assert.True(Game.Distance((pair.First.x, pair.First.y), pair.Second) <= 1.42f));
        // All Neutral but the one that the bad memory took at once (G5).
        Assert.Equal(11, neurons.Count(n => n.anim == "isNeutral"));
    }

    [Fact]
    public void G2_the_player_light_grows_to_about_3_in_2_seconds_under_a_dim_global_light()
    {
        // The start is spelled out here rather than taken from Game.Start, so the first screen
        // lands at exactly 1.02 seconds.
        var game = Game.Play(1, g => new[] { "click PlayButton", "wait 1.02", "screen", "wait 2", "screen" });
        Assert.Contains("Player (0, 0) line white (0, 0) (0, 0)\n  Light(Clone) (0, 0) light radius 1.02 intensity 1\n", game.Screens[0]);
        // The radius may land anywhere from 2.90 to 3, because frame timing can leave the growth
        // just short.
        Assert.Matches(@"\n  Light\(Clone\) \(0, 0\) light radius (2\.9\d|3) intensity 1\n", game.Screens[1]);
        Assert.Equal("Global Light (0, 0) light radius 1 intensity 0.2", game.Line("Global Light"));
    }

    [Fact]
    public void G3_a_finished_capture_links_the_neuron_and_moves_the_current_neuron()
    {
        var target = new List<(float x, float y)>();
        // Screens 0 and 1 come from FirstTry (before and right after the drag) and Screen 2 from
        // the 1.1 s wait; FromThePlayer runs after the link, when the player is no longer a
        // starting point.
        var game = Game.Play(LinkSeed, g => FirstTry(g, target).Concat(new[] { "wait 1.1", "screen" }).Concat(FromThePlayer(g)));
        var (before, capturing, linked) = (game.Screens[0], game.Screens[1], game.Screens[2]);
        Assert.Contains("sound SFX StringWhip\nsound SFX StringConnect\nscreen", game.Output);
        // 22 before and 12 while capturing: the capture costs 10 points, and by the linked screen
        // one point has regenerated, giving 21.
        Assert.Contains("BrainPower slider 22/100", before);
        Assert.Contains("BrainPower slider 12/100", capturing);
        // A third of the distance, at least a second; one frame of it has run.
        Assert.Contains("  CaptureTimer\n    Timer slider 0.98/1\n", capturing);
        Assert.EndsWith("anim isBlue", Neuron(target[0], linked));
        Assert.Contains("Line(Clone) (0, 0) line cyan (0, 0) " + "(" + Game.At(target[0].x, target[0].y).Replace(" ", ", ") + ")", linked);
        Assert.Contains(Neuron(target[0], linked) + "\n  Light(Clone)", linked);
        Assert.Contains("BrainPower slider 21/100", linked);
        Assert.DoesNotContain("CaptureTimer", linked);
        // The camera has moved toward the linked neuron, so it ends up closer to it than the
        // origin is.
        Assert.True(Game.Distance(game.Position("Main Camera"), target[0]) < Game.Distance((0, 0), target[0]));
        // The player is no longer where a drag starts: a drag from it to a Neutral neuron tries nothing.
        Assert.Equal(2, game.Count("StringConnect"));
        Assert.Equal(2, game.Count("StringWhip"));
    }

    static IEnumerable<string> FromThePlayer(Game g)
    {
        var other = g.Neurons.First(n => n.anim == "isNeutral");
        foreach (var command in Game.Drag((0, 0), (other.x, other.y))) yield return command;
    }

    [Fact]
    public void G3_a_failed_capture_shows_the_failed_text_for_5_seconds()
    {
        var target = new List<(float x, float y)>();
        // Screen 2 comes 1.1 s after the drag and Screen 3 five seconds later, when the failed
        // text must be gone.
        var game = Game.Play(FailSeed, g => FirstTry(g, target).Concat(new[] { "wait 1.1", "screen", "wait 5", "screen" }));
        Assert.Contains("sound SFX FailedConnect", game.Output);
        Assert.Contains("\n  FailedText text", game.Screens[2]);
        Assert.EndsWith("anim isNeutral", Neuron(target[0], game.Screens[2]));
        Assert.DoesNotContain("Line(Clone) (0, 0) line cyan", game.Screens[2]);
        Assert.DoesNotContain("FailedText", game.Screens[3]);
    }

    [Fact]
    public void G3_releases_on_nothing_the_player_or_a_taken_neuron_start_nothing()
    {
        // Three releases from the player: on empty space at (8, 8), on the player itself, and on
        // the bad memory's neuron.
        var game = Game.Play(LinkSeed, g => ReleasesThatStartNothing(g));
        Assert.Equal(3, game.Count("StringWhip"));
        Assert.Equal(0, game.Count("StringConnect"));
        Assert.DoesNotContain("CaptureTimer", game.Output);
        // 20 is the starting power, so none of the three releases spent anything.
        Assert.Contains("BrainPower slider 20/100", game.Screens[1]);
    }

    static IEnumerable<string> ReleasesThatStartNothing(Game g)
    {
        foreach (var command in Game.Start().Append("screen")) yield return command;
        // Seed 1 shows one neuron taken by the bad memory at the start, and that neuron is the
        // third release target.
        var taken = g.Neurons.First(n => n.anim == "isBad");
        foreach (var to in new[] { (8f, 8f), (0f, 0f), (taken.x, taken.y) })
            foreach (var command in Game.Drag((0, 0), to)) yield return command;
        yield return "screen";
    }

    [Fact]
    public void G4_brain_power_regenerates_to_its_maximum_and_a_drag_below_the_cost_shows_low_power()
    {
        var target = new List<(float x, float y)>();
        // Skip(2) leaves out FirstTry's first two commands, because this script has already made
        // its own start with the 1.02 s and 3 s screens.
        var game = Game.Play(LinkSeed, g => new[] { "click PlayButton", "wait 1.02", "screen", "wait 3", "screen", "slide BrainPower 5" }
            .Concat(FirstTry(g, target).Skip(2)).Concat(new[] { "wait 3", "screen", "slide BrainPower 99", "wait 2", "screen" }));
        Assert.Contains("BrainPower slider 20/100", game.Screens[0]);
        // A point a second, counted down frame by frame.
        Assert.Contains("BrainPower slider 22/100", game.Screens[1]);
        var low = game.Screens[3];
        Assert.Contains("\n  LowBPText text", low);
        Assert.DoesNotContain("CaptureTimer", low);
        // 5 plus the points regained while FirstTry waits, with nothing taken, because the drag
        // was refused below the cost.
        Assert.Contains("BrainPower slider 8/100", low);
        Assert.DoesNotContain("LowBPText", game.Screens[4]);
        // Set to 99 and then two seconds at a point a second would reach 101, but it stays at the
        // maximum of 100.
        Assert.Contains("BrainPower slider 100/100", game.Screens[5]);
    }

    [Fact]
    public void G5_the_bad_memory_links_to_the_nearest_neutral_neuron_then_again_4_to_8_seconds_later()
    {
        var game = Game.Play(1, g => Game.Start().Concat(new[] { "screen", "wait 8", "screen" }));
        // Only lines in the first screen; the later yellow line is read from the final Screen.
        var first = game.Screens[0].Split('\n').Where(l => l.Contains("line yellow")).ToList();
        var bad = game.Neurons.Where(n => n.anim == "isBad").ToList();
        Assert.Single(first);
        Assert.Equal(2, bad.Count);
        Assert.Equal(2, game.Count("sound SFX EnemyPlotted"));
        // The bad memory's link starts at (-2.5, -1.25), and its target is the neuron nearest that
        // point, so ordering every neuron by that distance finds it.
        var nearest = game.NeuronsOn(game.Screens[0]).OrderBy(n => Game.Distance((n.x, n.y), (-2.5f, -1.25f))).First();
        var at = "(" + Game.At(nearest.x, nearest.y).Replace(" ", ", ") + ")";
        Assert.Equal("Line(Clone) (0, 0) line yellow (-2.5, -1.25) " + at, first[0]);
        // The second yellow line starts at the neuron the first one took, so the memory spreads
        // from there.
        Assert.StartsWith("Line(Clone) (0, 0) line yellow " + at, game.Screen.Where(l => l.Contains("line yellow")).Last());
    }

    [Fact]
    public void G6_the_cancer_cell_links_red_and_its_neurons_turn_infected_then_dead()
    {
        var game = Game.Play(1, g => Game.Start().Concat(new[] { "screen", "wait 18", "screen" }));
        var red = game.Screens[0].Split('\n').Where(l => l.Contains("line red")).ToList();
        Assert.NotEmpty(red);
        Assert.StartsWith("Line(Clone) (0, 0) line red (14, 0) ", red[0]);
        // The red line ends with "(x, y)" of the neuron it took, which then finds that neuron's
        // line in the final screen.
        var taken = red[0].Substring(red[0].LastIndexOf('('));
        Assert.EndsWith("anim isDead", game.Screen.First(l => l.StartsWith("Neuron(Clone) " + taken)));
        var output = game.Output;
        // Infection must sound before death; each IndexOf finds the first occurrence in the
        // output.
        Assert.True(output.IndexOf("sound SFX CellInfected") < output.IndexOf("sound SFX CellDead"));

        // With seed 27 the event memory's maze is laid within its reach: its pieces are no neurons to link.
        var maze = Game.Play(27, g => Game.Start().Concat(g.ClaimUntilPrompt()).Concat(new[] { "wait 5", "click StartButton", "wait 3", "screen" }));
        var end = maze.Line("End");
        Assert.True(Game.Distance(maze.Position("End"), (14, 0)) < 10);
        // No line may end at End's coordinates, so the cancer cell did not link to a maze piece.
        Assert.DoesNotContain(maze.Screen, l => l.StartsWith("Line(Clone)") && l.EndsWith(end.Substring(end.IndexOf('('))));
        Assert.DoesNotContain("CancerCell", maze.Log);
    }

    [Fact]
    public void G7_idle_cancer_spreads_18_seconds_after_a_try_and_takes_every_neutral_neuron()
    {
        var target = new List<(float x, float y)>();
        // 1.1 + 17 = 18.1 seconds of waiting after the drag give Screen 2; Screen 3 comes two
        // seconds later, and the final state comes after 13 more seconds.
        var game = Game.Play(LinkSeed, g => FirstTry(g, target).Concat(new[] { "wait 1.1", "wait 17", "screen", "wait 2", "screen", "wait 13", "screen" }));
        Assert.DoesNotContain("CancerText", game.Screens[2]);
        Assert.Contains("\n  CancerText text", game.Screens[3]);
        // The spread sounds once, even though it then takes every Neutral neuron.
        Assert.Equal(1, game.Count("sound SFX CancerSpreading"));
        Assert.DoesNotContain(game.Neurons, n => n.anim == "isNeutral");
    }

    [Fact]
    public void G8_help_shows_until_the_first_claimed_neuron()
    {
        // Screen 0 comes before any claim, and Help is checked again once ClaimUntilPrompt(1) has
        // run.
        var game = Game.Play(LinkSeed, g => Game.Start().Append("screen").Concat(g.ClaimUntilPrompt(1)));
        Assert.Contains("\n  Help text", game.Screens[0]);
        Assert.Contains(game.Neurons, n => n.anim == "isBlue");
        Assert.False(game.Shows("Help"));
    }

    [Fact]
    public void G9_escape_toggles_the_quit_panel_no_hides_it_and_yes_returns_to_the_menu()
    {
        // Escape opens the panel and Escape again closes it; then No closes it; then Yes with 0.1
        // s to load leaves the scene.
        var game = Game.Play(1, g => Game.Start().Concat(new[]
        {
            "key Escape", "screen", "key Escape", "screen", "key Escape", "click NoButton", "screen",
            "key Escape", "click YesButton", "wait 0.1", "screen"
        }));
        Assert.Contains("\n  QuitPanel\n    YesButton button\n    NoButton button\n", game.Screens[0]);
        Assert.DoesNotContain("QuitPanel", game.Screens[1]);
        Assert.DoesNotContain("QuitPanel", game.Screens[2]);
        Assert.StartsWith("MainMenu", game.Screens[3]);
        // After the return to the menu, exactly one line must read UIManager and one GameManager.
        Assert.Single(game.Screen, "UIManager");
        Assert.Single(game.Screen, "GameManager");
        Assert.False(game.Shows("Player"));
    }

    [Fact]
    public void T2_editor_test_grows_the_player_light_to_its_test_value()
    {
        var game = Game.Play(1, g => Game.Start().Concat(new[] { "wait 2", "menu Player Test", "wait 2.1", "screen" }));
        // The test value is 5, and 2.1 s is enough for the radius to reach 4.90 to 5; the light's
        // line is the one right under the Player line.
        Assert.Matches(@"^  Light\(Clone\) \(0, 0\) light radius (4\.9\d|5) intensity 1$", game.Screen[game.Screen.FindIndex(l => l.StartsWith("Player ")) + 1]);
    }
}
