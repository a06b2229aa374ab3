/*
 * Plays the game to its end screens with fixed seeds and checks what they show. A lost game must
 * report the bad neuron count and the lose verdict, and a game with more claimed than bad neurons
 * must report a win. The tests then press Replay, which must reload the game scene with its
 * default music, or Menu, which must go back to the main menu.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>The end screens (F1), Replay (F2) and Menu (F3).</summary>
public class EndTests
{
    // Left alone, seed 1 ends with the bad memory ahead; seed 3, claiming all it can, ends with the player ahead.
    const int LoseSeed = 1, WinSeed = 3;

    /// <summary>Plays on until the end screens start, then shows the first panel and, once all is shown, the second.</summary>
    static IEnumerable<string> ToTheEnd(Game g)
    {
        // The script runs inside the host's ReadLine, so each check sees everything printed up to
        // that moment. At most 200 one-second waits are typed; if the end music never starts, the
        // screens are requested anyway and the assertions fail.
        for (int i = 0; i < 200 && !g.Output.Contains("sound BGM gameendbgm"); i++) yield return "wait 1";
        // The first screen comes 4 seconds after the end music starts and the second 8 seconds
        // after that, matching the Screens[^2] and Screens[^1] read by the tests.
        foreach (var command in new[] { "wait 4", "screen", "wait 8", "screen" }) yield return command;
    }

    [Fact]
    public void F1_the_end_screens_count_the_neurons_and_give_a_lost_verdict()
    {
        var game = Game.Play(LoseSeed, g => Game.Start().Concat(ToTheEnd(g)));
        var (first, second) = (game.Screens[^2], game.Screens[^1]);
        // Left alone, the lose run claims nothing, so the good count must read 0. The bad count is
        // taken from the neurons on the last screen whose animator state is isBad.
        var bad = game.Neurons.Count(n => n.anim == "isBad");
        Assert.Contains("\n  FirstPanel\n    GameEndedTMPFirst text \"The game has ended.\"\n    YouDidTMP text \"You claimed and the bad memory took:\"\n"
            + $"    GoodImage\n    GoodCountTMP text \"0\"\n    BadImage\n    BadCountTMP text \"{bad}\"\n", first);
        Assert.DoesNotContain("SecondPanel", first);
        Assert.Contains("\n  SecondPanel\n    GameEndedTMPSecond text \"The game has ended.\"\n    VerdictTMP text \"Your verdict:\"\n"
            + "    WinLoseImage image lose\n    WinLoseTMP text \"You Forgot!\"\n    MemoryCountTMP text \"You've found 0 of 5 memories.\"\n"
            + "    ReplayButton button\n    MenuButton button\n  BackgroundImage\n", second);
        Assert.DoesNotContain("FirstPanel", second);
        Assert.Equal(8, game.Count("sound SFX GameEndPop"));
        Assert.Contains("sound SFX YouLose", game.Output);
        Assert.Equal("BGM audio gameendbgm playing volume 1", game.Line("BGM"));
    }

    [Fact]
    public void F1_more_claimed_than_bad_neurons_is_a_win()
    {
        var game = Game.Play(WinSeed, g => Game.Start().Concat(g.ClaimUntilPrompt()).Concat(ToTheEnd(g)));
        // Only the first panel's GoodCountTMP and BadCountTMP lines contain CountTMP, in that
        // order, so counts[0] is claimed and counts[1] is bad. For example, the line BadCountTMP
        // text "4" splits on quotes to give "4".
        var counts = game.Screens[^2].Split('\n').Where(l => l.Contains("CountTMP")).Select(l => int.Parse(l.Split('"')[1])).ToList();
        Assert.True(counts[0] > counts[1]);
        Assert.Contains("    WinLoseImage image win\n    WinLoseTMP text \"You Remembered!\"\n", game.Screens[^1]);
        Assert.Contains("sound SFX YouWin", game.Output);
    }

    [Fact]
    public void F2_replay_reloads_the_game_with_default_music()
    {
        var game = Game.Play(LoseSeed, g => Game.Start().Concat(ToTheEnd(g)).Concat(new[] { "click ReplayButton", "wait 0.1", "screen" }));
        // The output is cut before the last printed screen, so its tail is the sequence of events
        // caused by the Replay click: click sound, music, scene load, music again, and the first
        // spread.
        Assert.EndsWith("sound SFX ButtonClick\nsound BGM bgmfiltered\nscene MainScene + EventMemory\nsound BGM bgmfiltered\nsound SFX EnemyPlotted",
            game.Output.Substring(0, game.Output.LastIndexOf("\nscreen ")));
        Assert.Equal("BGM audio bgmfiltered playing volume 1", game.Line("BGM"));
        // A fresh game must show exactly one player, the full 12 neurons and the help, with no end
        // panel left over.
        Assert.Single(game.Screen, l => l.StartsWith("Player "));
        Assert.Equal(12, game.Neurons.Count);
        Assert.True(game.Shows("Help"));
        Assert.DoesNotContain("SecondPanel", game.Screens[^1]);
    }

    [Fact]
    public void F3_menu_returns_to_the_main_menu()
    {
        var game = Game.Play(LoseSeed, g => Game.Start().Concat(ToTheEnd(g)).Concat(new[] { "click MenuButton", "wait 0.1", "screen" }));
        Assert.Contains("sound SFX ButtonClick\nscene MainMenu\nsound BGM bgmfiltered\n", game.Output);
        Assert.StartsWith("MainMenu", game.Screens[^1]);
        // Assert.Single with a string matches whole lines exactly, so this requires exactly one
        // unindented UIManager line after the scene change.
        Assert.Single(game.Screen, "UIManager");
        Assert.Single(game.Screen, "GameManager");
        Assert.False(game.Shows("Player"));
    }
}
