/*
 * Tests the rate and share prompts and the remove-ads purchase. Played writes a timeInfo.dat whose
 * startPlay lies the given number of seconds before Now, so Start loads a player with that much
 * play time. The threshold test shows that the rate prompt needs just over 600 seconds and the
 * share prompt 12 hours, and that each waits 48 hours after it was last used. Purchases fail until
 * UnityPurchasing.pays is set.
 */
using System;
using System.IO;
using EngineStub;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class PromptTests : Play
{
    private static double Now()
    {
        return DateTime.Now.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
    }

    /// <summary>Time already played, as a timeInfo.dat in the save folder.</summary>
    private void Played(double seconds, bool needRate = true)
    {
        AchieveController.TimeInfo ti = new AchieveController.TimeInfo { startPlay = Now() - seconds, needRate = needRate };
        File.WriteAllText(Path.Combine(dir, "timeInfo.dat"), JsonUtility.ToJson(ti));
    }

    [Fact]
    public void RatePromptAtGameOverRatesAndStopsAsking()
    {
        // 601 seconds is just past the rate threshold, so game over shows the rate modal.
        Played(601);
        Start();
        Ballz.instance.GameOver();
        game.Frames(0.1f);
        Assert.True(game.scene.rateModal.activeSelf);
        game.Send("RateModal", "RateNow", null);
        // Rating opens exactly one store link, recorded in Host.urls.
        Assert.StartsWith("https://play.google.com/store/apps/details?id=", Assert.Single(Host.urls));
        Assert.Equal("Thank you!", game.scene.toastText.text);
        Assert.False(game.scene.rateModal.activeSelf);
        AchieveController.instance.Load();
        // After a reload the rate prompt stays off.
        Assert.False(AchieveController.instance.IsRateAvailable());
    }

    [Fact]
    public void RateLaterPostponesAndHandsBackToTheContinue()
    {
        Played(601);
        Start();
        // The true argument makes Later hand back to the continue panel instead of the plain
        // panel.
        ModalController.instance.ShowRateModal(0, true);
        game.Send("RateModal", "RateLater", null);
        Assert.True(game.scene.continuePanel.activeSelf);
        Assert.False(game.scene.panel.activeSelf);
        Assert.False(AchieveController.instance.IsRateAvailable());
        // Later only postpones: the prompt is not due now, but needRate stays set.
        Assert.True(AchieveController.instance.ti.needRate);
    }

    [Fact]
    public void SharePromptOnceTheImageIsLoaded()
    {
        // Just over 12 hours of play, with needRate false, so only the share prompt can come.
        Played(12 * 3600 + 1, false);
        Start();
        // Share is not offered until isShareLoaded is set.
        Assert.False(AchieveController.instance.IsShareAvailable());
        GameController.control.gi.isShareLoaded = true;
        Ballz.instance.GameOver();
        Assert.True(game.scene.shareModal.activeSelf);
        game.Send("ShareModal", "ShareNow", null);
        Assert.Equal("Thank you!", game.scene.toastText.text);
        Assert.False(AchieveController.instance.IsShareAvailable());
        Assert.False(AchieveController.instance.ti.needShare);
    }

    [Fact]
    public void PromptsAreDueAtTheirThresholds()
    {
        AchieveController.TimeInfo ti = new AchieveController.TimeInfo { startPlay = Now() - 599 };
        Assert.False(ti.IsSimpleRateAvailable());
        ti.startPlay = Now() - 3 * 24 * 3600;
        Assert.True(ti.IsSimpleRateAvailable());
        // Each UpdateSimpleRate stamps lastSimpleRate, and the next rate waits 48 hours from it: 5
        // seconds short fails and 5 seconds past passes.
        ti.UpdateSimpleRate();
        ti.UpdateSimpleRate();
        ti.lastSimpleRate = Now() - 48 * 3600 + 5;
        Assert.False(ti.IsSimpleRateAvailable());
        ti.lastSimpleRate = Now() - 48 * 3600 - 5;
        Assert.True(ti.IsSimpleRateAvailable());
        Assert.True(ti.IsShareAvailable());
        ti.UpdateShare();
        ti.lastShare = Now() - 48 * 3600 + 5;
        Assert.False(ti.IsShareAvailable());
        // Share also needs startPlay at least 12 hours back, even once lastShare is reset to 0.
        ti.startPlay = Now() - 12 * 3600 + 5;
        ti.lastShare = 0;
        Assert.False(ti.IsShareAvailable());
    }

    [Fact]
    public void UnreadableTimeInfoStartsAfresh()
    {
        // A file that cannot be parsed is replaced by a fresh TimeInfo starting now, and that
        // TimeInfo is written back.
        File.WriteAllText(Path.Combine(dir, "timeInfo.dat"), "{not json");
        Start();
        Assert.InRange(AchieveController.instance.ti.startPlay, Now() - 5, Now());
        Assert.True(AchieveController.instance.ti.needRate);
        Assert.StartsWith("{\"lastSimpleRate\"", File.ReadAllText(Path.Combine(dir, "timeInfo.dat")));
    }

    [Fact]
    public void RemoveAdsFailsUnpaidAndWorksWhenTheStorePays()
    {
        Start();
        Assert.Equal(IAPController.INITIALIZE_OK, IAPController.instance.GetInitializeStatus());
        game.Send("IAPController", "OnPurchaseClicked", "no_adv");
        Assert.Equal("Purchase failed", game.scene.toastText.text);
        // The failure toast is still up at 1.4 seconds and gone at 1.6, together with the panel.
        game.Frames(1.4f);
        Assert.True(game.scene.toastModal.activeSelf);
        game.Frames(0.2f);
        Assert.False(game.scene.toastModal.activeSelf || game.scene.panel.activeSelf);
        IAPController.instance.RestoreTransactions();
        Assert.False(GameController.control.gi.adDisabled);
        // After an unpaid restore, ads are still on; showBanner puts a banner up so the paid
        // purchase can be seen hiding it.
        AppoDealController.control.showBanner();
        UnityPurchasing.pays = true;
        game.Send("IAPController", "OnPurchaseClicked", "no_adv");
        Assert.Equal("Purchase successful", game.scene.toastText.text);
        Assert.False(AdNetwork.Ads.bannerShown);
        GameController.control.Load();
        Assert.True(GameController.control.gi.adDisabled);
    }

    [Fact]
    public void AnotherProductLeavesAdsOn()
    {
        Start();
        UnityPurchasing.pays = true;
        // Only no_adv turns ads off; any other product leaves them on and shows no toast.
        game.Send("IAPController", "OnPurchaseClicked", "other");
        Assert.False(GameController.control.gi.adDisabled);
        Assert.False(game.scene.toastModal.activeSelf);
    }
}
