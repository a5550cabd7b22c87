/*
 * Tests the game's ad and share-image flows against a local GameServer that serves a chosen folder
 * and records each request line. Serve picks a free loopback port, starts the server and exports
 * its address as GAME_SERVER, ahead of the test's Start call. Tests then drive the game and assert
 * on server.lines and scene state. Dispose stops the server and clears the variable.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using EngineStub;
using Xunit;

/// <summary>The game's server stand-in on a free loopback port, named by GAME_SERVER.</summary>
public class ServerTests : Play
{
    private GameServer server;

    private void Serve(string folder)
    {
        // Port 0 lets the OS pick a free port. The listener is stopped at once so GameServer can
        // bind that same port.
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        server = new GameServer(folder, port);
        Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:" + port);
    }

    /// <summary>The server printed the request, with the game's app_name posted.</summary>
    private void Posted(string before, string after)
    {
        // The pattern is anchored at both ends so the whole line must match. The app_name value
        // only has to be one or more word characters, so no particular name is required.
        Assert.Contains(server.lines, l => Regex.IsMatch(l, "^" + Regex.Escape(before) + "app_name=\\w+" + Regex.Escape(after) + "$"));
    }

    private static readonly string sample = Path.Combine(AppContext.BaseDirectory, "sample");

    public override void Dispose()
    {
        // The null-conditional covers tests that never call Serve, leaving server null.
        server?.Stop();
        // Clearing the variable means a later test that skips Serve sees no server address.
        Environment.SetEnvironmentVariable("GAME_SERVER", null);
        base.Dispose();
    }

    [Fact]
    public void HouseAdShowsAtGameOverAndItsClickIsReported()
    {
        Serve(sample);
        Start();
        Posted("get_ads ", " watched=");
        // Waiting past the 45 second threshold makes an ad due before GameOver is called.
        game.Frames(45);
        Ballz.instance.GameOver();
        game.Frames(0.1f);
        Assert.True(game.scene.adModal.activeSelf);
        Assert.Equal("Color Road", game.scene.adName.text);
        Assert.Equal("Roll a ball along the road of colours.", game.scene.adDesc.text);
        Posted("report_stat stat=1 bundle_id=com.example.colorroad ", "");
        game.Send("AdModal", "ClickAd", null);
        game.Frames(0.2f);
        Assert.Contains("https://example.com/apps/colorroad", Host.urls);
        Posted("report_stat stat=2 bundle_id=com.example.colorroad ", "");
        Assert.Contains("GET /games/images/ads/stacktower_header.png", server.lines);
        Assert.False(game.scene.adModal.activeSelf);
    }

    [Fact]
    public void ThreeShowsAreSentAsWatchedWithTheNextList()
    {
        Serve(sample);
        Start();
        // Three shows of the same bundle mark it as watched, so the next list request carries it.
        for (int i = 0; i < 3; i++)
        {
            AdsController.instance.AdShown(new AdsController.Ad { bundle_id = "com.example.colorroad" });
        }
        Start();
        Posted("get_ads ", " watched=com.example.colorroad:");
        game.Frames(45);
        Ballz.instance.GameOver();
        Assert.Equal("Stack Tower", game.scene.adName.text);
    }

    [Fact]
    public void AdIsDueAfter45sThen120sUnlessAdsAreRemoved()
    {
        Serve(sample);
        Start();
        // At 43 seconds the ad is not due; two more seconds cross 45. After ShowAd the same
        // pattern crosses 120 seconds (119 then 121).
        game.Frames(43);
        Assert.False(AdsController.instance.IsAdAvailable());
        game.Frames(2);
        Assert.True(AdsController.instance.IsAdAvailable());
        AdsController.instance.ShowAd(false);
        game.Frames(119);
        Assert.False(AdsController.instance.IsAdAvailable());
        game.Frames(2);
        Assert.True(AdsController.instance.IsAdAvailable());
        // adDisabled overrides the timer even while an ad is due.
        GameController.control.gi.adDisabled = true;
        Assert.False(AdsController.instance.IsAdAvailable());
    }

    [Fact]
    public void ListWithAnErrorStatusGivesNoAd()
    {
        Serve(dir);
        Start();
        Posted("get_ads ", " watched=");
        Assert.Null(AdsController.instance.GetAd());
        Assert.DoesNotContain(server.lines, l => l.Contains("/ads/"));
    }

    [Fact]
    public void ShareImageIsDownloadedOnceAndKept()
    {
        Serve(sample);
        Start();
        Assert.True(GameController.control.gi.isShareLoaded);
        // The saved share_image.png must match the served share.png byte for byte.
        Assert.Equal(File.ReadAllBytes(Directory.GetFiles(sample, "share.png", SearchOption.AllDirectories).Single()), File.ReadAllBytes(Path.Combine(dir, "share_image.png")));
        Start();
        Assert.True(GameController.control.gi.isShareLoaded);
        // The second Start reuses the saved file, so share.png is requested once.
        Assert.Single(server.lines, l => l.EndsWith("share.png"));
    }

    [Fact]
    public void ShareImageWithNoServerIsNotMarkedLoaded()
    {
        Start();
        Assert.False(GameController.control.gi.isShareLoaded);
        Assert.False(File.Exists(Path.Combine(dir, "share_image.png")));
        Assert.Equal("1", game.scene.score.text);
    }

    [Fact]
    public void AdInfoWrapsCountsRepeatsAndListsWatched()
    {
        AdsController.AdInfo ai = new AdsController.AdInfo();
        for (int i = 0; i < 21; i++)
        {
            ai.WatchAd("app" + i);
        }
        // Twenty-one watches leave app0 out and put app20 first, followed by app1 through app19.
        Assert.Equal("app20:" + string.Concat(Enumerable.Range(1, 19).Select(i => "app" + i + ":")), ai.GetWatched());
        ai = new AdsController.AdInfo();
        ai.ShowAd("a");
        ai.ShowAd("b");
        ai.ShowAd("a");
        // Two shows of "a" are not yet enough to list it as watched; the third one is.
        Assert.Equal("", ai.GetWatched());
        ai.ShowAd("a");
        Assert.Equal("a:", ai.GetWatched());
    }
}
