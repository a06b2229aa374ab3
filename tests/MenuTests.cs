/*
 * Checks the main menu through Game.Play with seed 1 except where noted, by clicking, sliding and
 * waiting, then reading the recorded output, the log and the screen lines. Each test covers one
 * menu job, from panels and volume to the load of the game scene and the editor menu's refused
 * test load.
 */
using System.Linq;
using Xunit;

/// <summary>The main menu's jobs, M1 to M8, and the UIManager's editor menu (T1).</summary>
public class MenuTests
{
    [Fact]
    public void M1_menu_opens_with_default_music_and_panels_hidden()
    {
        var game = Game.Play(1, g => new[] { "screen" });
        // The scene loads before the music starts, and both come before any command.
        Assert.StartsWith("scene MainMenu\nsound BGM bgmfiltered\n", game.Output);
        Assert.Equal("BGM audio bgmfiltered playing volume 1", game.Line("BGM"));
        // Every one of the four main buttons must show.
        Assert.True(new[] { "PlayButton", "AboutUsButton", "SettingsButton", "ExitButton" }.All(game.Shows));
        Assert.False(game.Shows("AboutUsPanel") || game.Shows("SettingsPanel"));
    }

    [Fact]
    public void M2_about_us_shows_and_hides()
    {
        var game = Game.Play(1, g => new[] { "click AboutUsButton", "screen", "click HideAboutUsButton", "screen" });
        Assert.Contains("AboutUsPanel", game.Screens[0]);
        Assert.DoesNotContain("AboutUsPanel", game.Screens[1]);
        Assert.Equal(2, game.Count("sound SFX ButtonClick"));
    }

    [Fact]
    public void M3_settings_show_and_hide()
    {
        var game = Game.Play(1, g => new[] { "click SettingsButton", "screen", "click HideSettingsButton", "screen" });
        // Both sliders start at their full value of 1.
        Assert.Contains("  SettingsPanel\n    BgmSlider slider 1/1\n    SfxSlider slider 1/1\n", game.Screens[0]);
        Assert.DoesNotContain("SettingsPanel", game.Screens[1]);
    }

    [Fact]
    public void M4_volume_sliders_set_each_source()
    {
        var game = Game.Play(1, g => new[] { "click SettingsButton", "slide BgmSlider 0.3", "slide SfxSlider 0.5", "screen" });
        Assert.Equal("BGM audio bgmfiltered playing volume 0.3", game.Line("BGM"));
        // The SFX source has played nothing yet, so it shows "none stopped", but it still takes
        // the slider's volume.
        Assert.Equal("SFX audio none stopped volume 0.5", game.Line("SFX"));
        Assert.Equal("SfxSlider slider 0.5/1", game.Line("SfxSlider"));
    }

    [Fact]
    public void M5_fullscreen_toggles()
    {
        var game = Game.Play(1, g => new[] { "click SettingsButton", "click FullscreenButton", "screen", "click FullscreenButton", "screen" });
        Assert.StartsWith("MainMenu fullscreen=True", game.Screens[0]);
        Assert.StartsWith("MainMenu fullscreen=False", game.Screens[1]);
    }

    [Fact]
    public void M6_test_sound_plays_one_of_the_first_five_effects()
    {
        var first = new[] { "ButtonClick", "StringWhip", "StringConnect", "FailedConnect", "EnemyPlotted" };
        // Six seeds give the random pick room to vary, and each pick must fall among the first
        // five effects.
        for (int seed = 1; seed <= 6; seed++)
        {
            var game = Game.Play(seed, g => new[] { "click SettingsButton", "click TestSfxButton" });
            // Skip(1) drops the first SFX line, from the click that opened the settings; Single
            // then requires exactly one more sound, the test sound.
            var played = game.Output.Split('\n').Where(l => l.StartsWith("sound SFX")).Skip(1).Single().Trim();
            Assert.Contains(played.Substring("sound SFX ".Length), first);
        }
    }

    [Fact]
    public void M7_exit_quits()
    {
        var game = Game.Play(1, g => new[] { "click ExitButton", "screen" });
        // TrimEnd drops any trailing newline, so the output must finish with the click sound
        // followed by quit.
        Assert.EndsWith("sound SFX ButtonClick\nquit", game.Output.TrimEnd());
    }

    [Fact]
    public void M8_play_fades_out_then_loads_the_game_which_fades_in()
    {
        // Screen 1 at 0.9 s is still in the menu and Screen 2 at 1.1 s is in the game scene, so
        // the load falls between them.
        var game = Game.Play(1, g => new[] { "click PlayButton", "screen", "wait 0.9", "screen", "wait 0.2", "screen" });
        var screens = game.Screens;
        Assert.Contains("LoadingScreen anim trigger=fade_out", screens[0]);
        Assert.StartsWith("MainMenu", screens[1]);
        Assert.StartsWith("MainScene + EventMemory", screens[2]);
        Assert.Equal("LoadingScreen anim trigger=fade_in", game.Line("LoadingScreen"));
        // Only one UIManager and one GameManager line remain after the load, and the menu's
        // buttons are gone.
        Assert.Single(game.Screen, "UIManager");
        Assert.Single(game.Screen, "GameManager");
        Assert.False(game.Shows("PlayButton") || game.Shows("ButtonManager"));
    }

    [Fact]
    public void T1_editor_test_load_fades_out_and_is_refused()
    {
        // The editor menu starts the same fade as Play, but the log refuses the load, so 1.2 s
        // later the menu is still shown.
        var game = Game.Play(1, g => new[] { "menu UIManager test", "screen", "wait 1.2", "screen" });
        Assert.Contains("LoadingScreen anim trigger=fade_out", game.Output);
        Assert.Contains("Test - Playground", game.Log);
        Assert.DoesNotContain("scene Test", game.Output);
        Assert.StartsWith("MainMenu", game.Screens[1]);
    }
}
