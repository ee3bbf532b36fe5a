/*
 * Plays whole flows of the game through Session, one process per test, and reads the printed
 * screens. It checks the clock text, the score and sound lines, tether colours, saved
 * PlayerPrefs.json values and button states. Tests that need a returning player reuse the Data
 * folder of an earlier session, or seed prefs directly. The helpers at the end take the last
 * "ride" or "Background offset" line from a run of screens, or count matches of a pattern.
 */
using System.IO;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>One test a flow of play, each through the built program in its own process.</summary>
public class PlayTests
{
    [Fact]
    public void Launch_opens_the_rider_change_screen_first_then_the_menu()
    {
        string data;
        // The first session's Data is kept so that the second launch starts as a returning player.
        using (var first = new Session())
        {
            data = first.Data;
            var screen = first.Send("wait 3");
            Assert.Contains("ChangeIt", screen);
            Assert.Contains("Man(Clone)", screen);
            Assert.Contains("HipTether color 0.00,1.00,0.00", screen);
        }
        using var later = new Session(data);
        var menu = later.Send("wait 1");
        Assert.Contains("  Start", menu);
        Assert.DoesNotContain("ChangeIt", menu);
    }

    [Fact]
    public void New_game_counts_down_then_plays()
    {
        using var game = new Session();
        game.StartGame();
        var ready = game.Send("wait 3");
        Assert.Contains("Ready \"Ready\"", ready);
        Assert.Contains("Level \"1\"", ready);
        Assert.Contains("Go \"Go\"", game.Send("wait 1.5"));
        var playing = game.Send("wait 2");
        // Two seconds after "Go" the 90-second clock shows 1:29.
        Assert.Contains("Time \"1:29\"", playing);
        var later = game.TapUntil(s => s.Contains("sound: yehaw"));
        Assert.Contains("Time \"0:59\"", later);
        // From 1:29 to 0:59 is 30 seconds. At about 10 points a second that gives 300, allowed ±5,
        // with 100 more allowed for each goldPick sound in the same span.
        Assert.InRange(Session.Score(later) - Session.Score(playing), 295, 305 + 100 * Count("sound: goldPick", later));
        // Both the ride pose and the background scroll must have changed while playing.
        Assert.NotEqual(Ride(playing), Ride(later));
        Assert.NotEqual(Offset(playing), Offset(later));
    }

    [Fact]
    public void Tethers_fade_fall_and_the_last_loses_the_level()
    {
        using var game = new Session();
        game.StartGame();
        game.Send("wait 6");
        // Taps HipTether up to 40 times while the other tethers drain, stopping once one comes
        // loose with an UnchainEffect.
        var screens = game.TapUntil(s => s.Contains("UnchainEffect"), "tap HipTether", 40);
        Assert.Contains("sound: click", screens);
        // The green channel is seen first between 0.4 and 0.9, then between 0.0 and 0.2, so the
        // colour fades as the tether drains.
        Assert.Matches("LeftLegTether color 1.00,0.[4-9]", screens);
        Assert.Matches("LeftLegTether color 1.00,0.[0-2]", screens);
        // Only the last printed screen counts: after the unchain, HipTether is still there and
        // LeftLegTether is gone.
        var left = screens.Substring(screens.LastIndexOf("screen at"));
        Assert.Contains("HipTether", left);
        Assert.DoesNotContain("LeftLegTether", left);
        // With no more taps, the last tether runs out too, the rider screams and the level ends in
        // "Over".
        var lost = game.Send("wait 6");
        Assert.Contains("sound: ManScream1", lost);
        Assert.DoesNotContain("HipTether", lost);
        Assert.Contains("Over \"Over\"", lost);
        Assert.Contains("  Menu", game.Send("wait 5"));
    }

    [Fact]
    public void Tapped_gold_flies_to_the_score_and_adds_100()
    {
        using var game = new Session();
        game.StartGame();
        game.Send("wait 6");
        var before = game.TapUntil(s => s.Contains("Gold(Clone)"), most: 45);
        var after = game.Send("tap Nugget") + game.Send("wait 0.2");
        int picked = Count("sound: goldPick", after);
        Assert.True(picked > 0);
        // The score is the earlier score, plus 100 per pickup, plus 10 a second for the time
        // between the two screens. For example, 500 + 100 + 10 × 0.3 gives 603, checked within ±2.
        float expected = Session.Score(before) + 100 * picked + 10 * (Session.Time(after) - Session.Time(before));
        Assert.InRange(Session.Score(after), expected - 2, expected + 2);
    }

    [Fact]
    public void Surviving_90_seconds_wins_saves_and_counts_down_the_next_level()
    {
        using var game = new Session();
        game.StartGame();
        game.Send("wait 6");
        var won = game.TapUntil(s => s.Contains("Completed \"Completed\""));
        // A win is reported with one second still showing on the clock.
        Assert.Contains("Time \"0:01\"", won);
        var buttons = game.Send("wait 6");
        Assert.Contains("  NextLevel", buttons);
        Assert.Contains("  Menu", buttons);
        var saved = JsonSerializer.Deserialize<System.Collections.Generic.Dictionary<string, string>>(File.ReadAllText(Path.Combine(game.Data, "PlayerPrefs.json")));
        // PlayerPrefs.json stores every value as a string, so the level and score are compared as
        // text or parsed.
        Assert.Equal("2", saved["LastLevel"]);
        Assert.Equal(Session.Score(won), int.Parse(saved["TotalScore"]));
        game.Send("click NextLevel");
        Assert.Contains("Level \"2\"", game.Send("wait 3"));
        // The next level keeps the won score. Four seconds of countdown and play may add at most
        // 16.
        Assert.InRange(Session.Score(game.Send("wait 4")), Session.Score(won), Session.Score(won) + 16);
    }

    [Fact]
    public void Continue_from_the_menu_resumes_the_saved_level_and_score()
    {
        // The prefs seed a returning player saved on level 3 with 1234 points.
        using var game = new Session(prefs: "{\"FirstTime\":\"1\",\"LastLevel\":\"3\",\"TotalScore\":\"1234\"}");
        game.Send("wait 1");
        game.Send("click Continue");
        Assert.Contains("Level \"3\"", game.Send("wait 3"));
        Assert.InRange(Session.Score(game.Send("wait 4")), 1234, 1250);
    }

    [Fact]
    public void Change_swaps_the_rider_and_saves_the_choice()
    {
        string data;
        using (var first = new Session())
        {
            data = first.Data;
            first.Send("wait 3");
            var swapped = first.Send("click ChangeIt");
            Assert.Contains("Woman(Clone)", swapped);
            Assert.DoesNotContain("Man(Clone)", swapped);
        }
        using var later = new Session(data);
        later.Send("wait 1");
        later.Send("click Change");
        Assert.Contains("Woman(Clone)", later.Send("wait 3"));
    }

    [Fact]
    public void Menu_resets_the_game_from_play()
    {
        using var game = new Session();
        game.StartGame();
        // "1:2" matches any clock reading from 1:20 to 1:29, seven seconds into the game.
        Assert.Contains("Time \"1:2", game.Send("wait 7"));
        game.Send("click Menu");
        var menu = game.Send("wait 3");
        Assert.Contains("  Start", menu);
        Assert.DoesNotContain("Time", menu);
        Assert.DoesNotContain("Man(Clone)", menu);
        game.Send("click Start");
        Assert.Contains("Level \"1\"", game.Send("wait 3"));
    }

    [Fact]
    public void Menu_extras_open_the_store_close_the_ad_and_quit()
    {
        using var game = new Session(prefs: Session.Later);
        Assert.Contains("  Close", game.Send("wait 1"));
        Assert.Contains("open: market://search?q=pub:Mivalix", game.Send("click More"));
        Assert.DoesNotContain("Close", game.Send("click Close"));
        Assert.Equal("quit", game.Send("click Quit").Trim());
    }

    [Fact]
    public void Joysticks_tilt_and_turn_the_ride_nod_the_head_and_recentre()
    {
        using var game = new Session(prefs: Session.Later);
        game.Send("wait 1");
        game.Send("drag LeftJoyPad 300 0");
        // A 300-pixel horizontal drag on the left pad tilts the ride's z angle to 330 and leaves
        // the head alone. Lifting the finger brings both back to 0.
        Assert.Contains("ride 0,0,330 head 0,0,0", game.Send("wait 1"));
        game.Send("lift");
        Assert.Contains("ride 0,0,0 head 0,0,0", game.Send("wait 1"));
        game.Send("drag RightJoyPad 300 300");
        // A diagonal drag on the right pad turns the ride 42 degrees about y and nods the head 21
        // degrees about x.
        Assert.Contains("ride 0,42,0 head 21,0,0", game.Send("wait 1"));
        game.Send("lift");
        Assert.Contains("ride 0,0,0 head 0,0,0", game.Send("wait 1"));
    }

    [Fact]
    public void Key_X_saves_a_screenshot_named_by_screen_size_and_time()
    {
        using var game = new Session(prefs: Session.Later);
        game.Send("wait 2");
        // After the 2-second wait, the file name carries the 1920×1080 screen size and the time 2.
        Assert.Contains("screenshot: C:\\S1920x1080_2.png", game.Send("key X"));
    }

    [Fact]
    public void A_pressed_button_shrinks_fires_and_grows_back()
    {
        using var game = new Session(prefs: Session.Later);
        game.Send("wait 1");
        var pressed = game.Send("click Start");
        // While pressed, the button prints at 0.90 scale and its command has already opened the
        // menu. 0.2 seconds later it prints at full size again.
        Assert.Contains("  Start x0.90", pressed);
        Assert.Contains("  Menu", pressed);
        Assert.Contains("  Start\n", game.Send("wait 0.2"));
    }

    /// <summary>
    /// [^1] takes the last match, so each helper reads the newest state in the screens.
    /// </summary>
    static string Ride(string screens) => Regex.Matches(screens, "ride [^\\n]*")[^1].Value;
    static string Offset(string screens) => Regex.Matches(screens, "Background offset [^\\n]*")[^1].Value;
    static int Count(string pattern, string text) => Regex.Matches(text, pattern).Count;
}
