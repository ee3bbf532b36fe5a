using System.IO;
using Xunit;

/// <summary>Ads, the icon ad and the music, on the stand-in server, on a test's own config and offline.</summary>
public class AdTests
{
    static string Server(string config)
    {
        var www = Directory.CreateTempSubdirectory("www").FullName;
        File.WriteAllText(Path.Combine(www, "adconfig.aspx"), config);
        return www;
    }

    /// <summary>
    /// {0} fills Enabled, {1} fills InterstitialDelay and {2} takes extra attributes. For example,
    /// string.Format(Config, "True", "1000", "") gives Enabled="True" InterstitialDelay="1000" with
    /// nothing added.
    /// </summary>
    const string Config = "<Ads Enabled=\"{0}\" InterstitialDelay=\"{1}\" {2}><Admob Pubid=\"p\" Currency=\"b,i\" Banner=\"100\" Interstitial=\"100\" /></Ads>";

    [Fact]
    public void Config_makes_a_banner_and_a_game_over_an_interstitial_once()
    {
        using var game = new Session();
        Assert.Contains("ad: banner banner-unit", game.StartGame());
        var over = game.Send("wait 30") + game.Send("wait 30");
        Assert.Contains("Over \"Over\"", over);
        // The two waits together reach the game over, and exactly one interstitial request may
        // appear across both.
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(over, "ad: interstitial interstitial-unit"));
    }

    [Fact]
    public void A_game_over_before_InterstitialDelay_requests_no_interstitial()
    {
        // With InterstitialDelay set to 1000, the game over inside the 40-second wait comes before
        // the delay has passed.
        using var game = new Session(www: Server(string.Format(Config, "True", "1000", "")));
        game.StartGame();
        Assert.DoesNotContain("ad: interstitial", game.Send("wait 40"));
    }

    [Fact]
    public void The_cached_config_serves_when_the_download_fails()
    {
        string data;
        // One second online lets the game fetch the config into Data, so the offline launch can
        // only get its banner from that saved copy.
        using (var online = new Session()) { data = online.Data; online.Send("wait 1"); }
        using var offline = new Session(data, www: "");
        Assert.Contains("ad: banner banner-unit", offline.Send("wait 1"));
    }

    [Theory]
    [InlineData("<Ads Enabled=\"False\"><Admob Pubid=\"p\" Currency=\"b,i\" Banner=\"100\" Interstitial=\"100\" /></Ads>")]
    [InlineData("no config here")]
    public void Disabled_or_broken_config_shows_no_ads_and_music_starts_at_once(string config)
    {
        using var game = new Session(www: Server(config));
        Assert.Contains("sound: MusicL", game.Send("wait 1"));
        var screens = game.StartGame() + game.Send("wait 30");
        Assert.DoesNotContain("ad:", screens);
        Assert.Equal("", game.Close());
    }

    [Theory]
    [InlineData("", "MusicL")]
    [InlineData("LicenceMusic=\"True\"", "Music")]
    public void Music_starts_within_5_seconds_with_the_clip_the_licence_flag_picks(string flag, string clip)
    {
        using var game = new Session(www: Server(string.Format(Config, "True", "20", flag)));
        Assert.Contains("sound: " + clip + "\n", game.Send("wait 5"));
    }

    [Fact]
    public void Icon_ad_shows_on_a_later_launch_opens_its_url_and_is_cached()
    {
        string data;
        using (var first = new Session())
        {
            data = first.Data;
            // A first launch shows no icon ad. On the later launch it must be absent at 1.5
            // seconds and present by 2.5 seconds.
            Assert.DoesNotContain("IconAd/Ad", first.Send("wait 3"));
        }
        using (var later = new Session(data))
        {
            Assert.DoesNotContain("IconAd/Ad", later.Send("wait 1.5"));
            Assert.Contains("IconAd/Ad", later.Send("wait 1"));
            var clicked = later.Send("click IconAd/Ad");
            Assert.Contains("open: market://details?id=example.another.game", clicked);
            Assert.DoesNotContain("IconAd/Ad", clicked);
        }
        // Offline, the icon ad still appears within 3 seconds, so it is served from what the
        // earlier launches stored.
        using var offline = new Session(data, www: "");
        offline.Send("wait 1");
        Assert.Contains("IconAd/Ad", offline.Send("wait 2"));
    }
}
