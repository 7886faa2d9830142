/*
 * Drives the game through Run scripts of taps, keys and waits, then checks the game data, texts
 * and button states that result. Close and Start end and relaunch the game, so whatever a test
 * expects back after Start has to come from PlayerPrefs. Timers and counts are written directly
 * into Data so that hours of boost time or a long streak need not be played. Static switches such
 * as RewardedAd.NoFill live outside any one game session and are put back once the step that needs
 * them is done.
 */
using System;
using System.Linq;
using System.Reflection;
using GoogleMobileAds.Api;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 17–20: boosters, the other rewarded ads, interstitials and the banner, prestige.</summary>
public class BoosterTests : GameTest
{
    /// <summary>
    /// The buy button of the first factory in the business list.
    /// </summary>
    const string Unlock1 = "ListPanel/BusinessPrefab/PurchasePanel/Image/BuyBusinessButton";
    const string Skip = "GameUI/boostersPanel/skipOnePlanetBtn";

    [Fact]
    public void Boosters_AdsStackFourHourBoostsThatCountDownAndExpire()
    {
        Start();
        Run("tap GameUI BoostersButtonClick");
        // Two mineral taps stack two boosts, and one tap each for factories, cargo and the skip
        // makes one. The following one-second wait lets the timers run.
        Run("tap Boosters DoubleMineralsPrice", "tap Boosters DoubleMineralsPrice", "tap Boosters DoubleFabricsRobots",
            "tap Boosters DoubleCargoSpeed", "tap " + Skip, "wait 1");
        Assert.Equal(2, Data.DoubleMineralsPrice);
        // Two stacks of 14400 s (four hours each) give 28800 s, less about the one second waited.
        // "07:59:5" is 28799 s shown as hours, minutes and seconds.
        Assert.InRange(Data.DoubleMineralsPriceTimer, 28798f, 28799.5f);
        Assert.Equal(2, Data.DoubleFabrics);
        Assert.InRange(Data.DoubleFabricsTimer, 14398f, 14399.5f);
        Assert.Equal(2, Data.DoubleCargoSpeed);
        Assert.Equal(1, Data.SkipPlanets);
        Assert.Equal("2/5", Text("Boosters/howMuchTakenDoubleMineralsTxt"));
        Assert.Equal("1/5", Text("Boosters/howMuchTakenDoubleFabricsTxt"));
        Assert.Equal("1/5", Text("Boosters/howMuchTakenDoubleCargoSpeedTxt"));
        Assert.Equal("1/5", Text("GameUI/boostersPanel/howMuchTakenSkipPlanetTxt"));
        Assert.StartsWith("07:59:5", Text("Boosters/doubleMineralsBtnTimeTxt"));

        // Four hours are too long to play: the factory boost is left with a second.
        Data.DoubleFabricsTimer = 1;
        // With one second left, a 1.5 s wait runs the boost out: the multiplier drops back to 1,
        // the timer stops at 0 and the count reads 0/5.
        Run("wait 1.5");
        Assert.Equal(1, Data.DoubleFabrics);
        Assert.Equal(0, Data.DoubleFabricsTimer);
        Assert.Equal("0/5", Text("Boosters/howMuchTakenDoubleFabricsTxt"));

        // Five stacks, or five skips, disable the button: a sixth tap adds nothing.
        Run(Enumerable.Repeat("tap Boosters/doubleMineralsBtn DoubleMineralsPrice", 3).Concat(Enumerable.Repeat("tap " + Skip, 4)).ToArray());
        Run("wait 0.1");
        Assert.Equal("<color=#00FB41FF>5/5</color>", Text("Boosters/howMuchTakenDoubleMineralsTxt"));
        Assert.Equal("<color=#00FB41FF>5/5</color>", Text("GameUI/boostersPanel/howMuchTakenSkipPlanetTxt"));
        float timer = Data.DoubleMineralsPriceTimer;
        Run("tap Boosters/doubleMineralsBtn DoubleMineralsPrice", "tap " + Skip);
        // No stack was added: the timer only counted down by the taps' brief time.
        Assert.InRange(Data.DoubleMineralsPriceTimer, timer - 0.1f, timer);
        Assert.Equal(5, Data.SkipPlanets);

        // Once the time left falls to four stacks' worth, each button takes a tap again.
        Data.DoubleFabrics = 2;
        // 14400 * 5 - 10 = 71990 s is more than four stacks' worth (57600 s), so both buttons stay
        // locked.
        Data.DoubleFabricsTimer = Data.DoubleCargoSpeedTimer = 14400 * 5 - 10;
        Run("wait 0.1");
        Assert.False(Component<Button>("Boosters/doubleFabricsBotsBtn").interactable);
        Assert.False(Component<Button>("Boosters/doubleCargoSpeedBtn").interactable);
        // 57590 s is under 57600 s, so each button can take one tap. That tap adds 14400 s, for
        // 71990 s, which is above the 71980 s the assert below checks.
        Data.DoubleMineralsPriceTimer = Data.DoubleFabricsTimer = Data.DoubleCargoSpeedTimer = 14400 * 4 - 10;
        Run("wait 0.1", "tap Boosters/doubleMineralsBtn DoubleMineralsPrice", "wait 0.1", "tap Boosters/doubleFabricsBotsBtn DoubleFabricsRobots",
            "wait 0.1", "tap Boosters/doubleCargoSpeedBtn DoubleCargoSpeed", "wait 0.1");
        Assert.All(new[] { Data.DoubleMineralsPriceTimer, Data.DoubleFabricsTimer, Data.DoubleCargoSpeedTimer }, left => Assert.True(left > 14400 * 5 - 20));

        // The skip count and the locked button come back after a restart.
        Close();
        Start();
        Run("tap GameUI BoostersButtonClick");
        Assert.Equal("<color=#00FB41FF>5/5</color>", Text("GameUI/boostersPanel/howMuchTakenSkipPlanetTxt"));
        Assert.False(Component<Button>(Skip).interactable);
    }

    [Fact]
    public void OtherRewardedAds_GrantSuperCashUpgradesAndDoubledIdleMoney()
    {
        Start();
        Run("tap AdManager PlayRewardedAd superCash", "tap Cargo OpenCargoShop", "tap GameUI/cargoShopPanel/rewardCargoBtn");
        Assert.Equal(15, Data.SuperCashBalance);
        Assert.Equal(2, Data.CargoLevel);

        // Factory 1 bought with the last money: the panel offers the ad instead of the upgrade.
        Data.CurrentBalanceOfMoney = 4;
        Run("tap " + Unlock1 + " UnlockNewFactory", "tap ListPanel/BusinessPrefab OpenUpgradesPanel",
            "tap GameUI/factoryUpgradePanel/rewardFactoryBtn", "wait 0.1");
        Assert.Equal(2, Data.Businesses[0].BusinessCount);

        // Two hours away with the planet manager: the welcome-back money is doubled by the ad.
        Run("key P", "tap Planets UnlockManager");
        Close();
        // The save is edited between Close and Start, so the next Start reads a time stamp two
        // hours old and counts two hours away.
        JObject save = JObject.Parse(PlayerPrefs.GetString("GameData"));
        save["TimeStamp"] = DateTime.Now.AddHours(-2);
        PlayerPrefs.SetString("GameData", save.ToString());
        Start();
        double idle = Component<GameUI>("GameUI").GetIdleMoney(), money = Data.CurrentBalanceOfMoney;
        Assert.True(idle > 0 && Host.Find("GameUI/welcomeBackPanel").activeSelf);
        Run("tap GameUI/welcomeBackPanel/adBtn");
        // The ad pays the idle money once more on top of what the welcome-back already shows. The
        // comparison holds to six decimal places.
        Assert.Equal(money + 2 * idle, Data.CurrentBalanceOfMoney, 6);
        Assert.False(Host.Find("GameUI/welcomeBackPanel").activeSelf);
    }

    [Fact]
    public void RewardedAd_NoneReady_ShowsNoInternetMessage()
    {
        // Ads that find no fill: after two are shown, none is ready.
        Start();
        RewardedAd.NoFill = true;
        // NoFill is static, so the finally block turns it back off even if Run throws. Otherwise
        // later tests would also find no ads.
        try
        {
            Run("tap AdManager PlayRewardedAd superCash", "tap AdManager PlayRewardedAd superCash", "tap AdManager PlayRewardedAd superCash");
        }
        finally
        {
            RewardedAd.NoFill = false;
        }
        // Only the first two ads paid; the third found none ready.
        Assert.Equal(25, Data.SuperCashBalance);
        Assert.Equal("No internet connection", Text("GameUI/adNotLoadedPanel/adNotLoadedText"));
        Run("wait 2");
        Assert.False(Host.Find("GameUI/adNotLoadedPanel").activeSelf);
    }

    [Fact]
    public void InterstitialAndBanner_BannerRaisesPanelAndTapsShowAnAdAtMostEveryInterval()
    {
        Start();
        Run("wait 0.1");
        // The banner lifts the bottom panel to a y of 150.
        Assert.Equal(150, Component<AdManager>("AdManager").bottomPanel.anchoredPosition.y);
        // The banner refreshes, as the service does now and then: the panel stays where it is.
        var banner = (BannerView)typeof(AdManager).GetField("bannerView", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(AdManager.instance);
        banner.LoadAd(new AdRequest.Builder().Build());
        Run("wait 0.1");
        Assert.Equal(150, Component<AdManager>("AdManager").bottomPanel.anchoredPosition.y);
        // Counts each interstitial by its line in the output.
        int Shown() => output.Count(l => l.StartsWith("[ads] interstitial"));
        Run("tap Planets CollectMinerals");
        Assert.Equal(0, Shown());
        // After 60 s the first tap shows an ad and the tap right after it does not. After another
        // 30 s there is still none, and after 30 s more there is one again, which fits a 60-second
        // gap.
        Run("wait 60", "tap Planets CollectMinerals", "tap Planets CollectMinerals", "wait 30", "tap Planets CollectMinerals");
        Assert.Equal(1, Shown());
        Run("wait 30", "tap Planets CollectMinerals");
        Assert.Equal(2, Shown());
    }

    [Fact]
    public void Prestige_OnlyAtWorthPrice_GivesPointsAndLevelAndReloadsTheScene()
    {
        Start();
        Button prestige = Component<Button>("GameUI/getPrestigeBtn");
        // Before "key L" the prestige button stays locked and a tap leaves the level at 1.
        Run("key P", "tap GameUI/getPrestigeBtn");
        Assert.False(prestige.interactable);
        Assert.Equal(1, Data.PrestigeLevel);
        Run("key L");
        Assert.True(prestige.interactable);
        Run("tap GameUI/getPrestigeBtn");
        // The tap switches to the Loading scene. The three-second wait below brings back the Game
        // scene with prestige applied.
        Assert.Equal("Loading", Engine.ActiveSceneName);
        Run("wait 3");
        Assert.Equal("Game", Engine.ActiveSceneName);
        Assert.Equal(2, Data.PrestigeLevel);
        Assert.Equal(10, Data.PrestigePoints);
        Assert.Equal(0, Data.CurrentBalanceOfMoney);
        Assert.Equal(1e21 + 1e7 - 1e16, Data.PlayerWorth);
    }

    [Fact]
    public void Prestige_KeepsBoostsAndPurchasesAndResetsProgress()
    {
        Start();
        Run("tap AdManager PlayRewardedAd superCash", "tap Cargo OpenCargoShop", "tap GameUI/cargoShopPanel/rewardCargoBtn",
            "tap Boosters DoubleMineralsPrice", "tap Boosters AutoSkipOnePlanet", "key M", "tap " + Unlock1 + " UnlockNewFactory", "tap Planets UnlockManager");
        foreach (string id in new[] { "x2_offline_forever", "everyday_100" })
        {
            // Calls ProcessPurchase directly with the two product ids, with no store in between.
            Purchaser.instance.ProcessPurchase(new PurchaseEventArgs(new Product(id, ProductType.Subscription)));
        }
        Assert.True(Data.CargoLevel == 2 && Data.Businesses[0].BusinessCount == 1 && Data.PlanetManager);
        // Six days of the daily gift's streak taken.
        Data.RewardNr = 6;
        Run("tap GameUI/getPrestigeBtn", "wait 3");
        Assert.Equal(6, Data.RewardNr);
        Assert.Equal(15, Data.SuperCashBalance);
        Assert.Equal(2, Data.DoubleMineralsPrice);
        // One stack of 14400 s, less the few seconds that have run since it was taken.
        Assert.InRange(Data.DoubleMineralsPriceTimer, 14390f, 14400f);
        Assert.Equal(1, Data.SkipPlanets);
        Assert.Equal(6, Data.DaysLeftDailyDelivery);
        Assert.Equal(100, Data.DailyDeliveryCash);
        Assert.Equal(2, Data.OfflineX2Booster);
        Assert.Single(Data.Chips, c => c.xWhat == 50 && c.amount == 1);
        Assert.True(Data.TutorialWatched);
        // Cargo level, the first factory and the planet manager are back at their start values,
        // while boosts, purchases, super cash and the gift streak are kept.
        Assert.Equal(1, Data.CargoLevel);
        Assert.Equal(0, Data.Businesses[0].BusinessCount);
        Assert.False(Data.PlanetManager);
        Assert.Equal(0, Data.CurrentBalanceOfMoney);
    }
}
