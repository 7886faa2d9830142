using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 13-16 (mining, next planet, bots upgrade, planet manager), the bots' prices and
/// bonus thresholds, and the haul of a dig.</summary>
public class PlanetTests : GameTest
{
    const string Panel = "GameUI/botsUpgradePanel/";

    GameHandler Handler => GameHandler.instance;

    double Level(int level) => Data.BotsInitialPrice * Math.Pow(Data.BotsCostMultiplier, level);

    double Levels(int from, int count) => Enumerable.Range(from, count).Sum(Level);

    bool Shown(string path) => Host.Find(path).activeInHierarchy;

    string Sprite(string path) => Component<Image>(path).sprite.name;

    [Fact]
    public void Mining_PaysTheHaulAfterTheDigAndShowsTheEmptyPlanet()
    {
        Start();
        // The dig clip is 7.4 s long, played at 7.4 / BotsMiningTime (3.7 s): the bot brings its
        // load at its end.
        Run("tap Planets CollectMinerals", "wait 3.5");
        Assert.Equal(0, Data.CurrentBalanceOfMoney);
        Assert.False(Shown("GameUI/collectMineralsBtn"));
        Run("wait 0.5");
        Assert.Equal(1, Data.CurrentBalanceOfMoney);
        Assert.Equal(9999, Data.MineralsLeftInPlanet);
        Assert.Equal("1", Text("GameUI/moneyText"));
        Assert.True(Shown("GameUI/collectMineralsBtn"));

        Data.MineralsLeftInPlanet = 0.5;
        Run("tap Planets CollectMinerals", "wait 4");
        Assert.Equal(1.5, Data.CurrentBalanceOfMoney);
        Assert.Equal(0, Data.MineralsLeftInPlanet);
        Assert.True(Shown("GameUI/planetEmpty"));
        Assert.False(Shown("GameUI/collectMineralsBtn"));
        // The app in the background and back, as for an ad: the screen is still there.
        Run("pause", "resume", "wait 0.5");
        Assert.True(Shown("GameUI/planetEmpty/nextPlanetBtn"));
    }

    [Fact]
    public void NextPlanet_RefillsResetsAndSwitchesPicturesAndAreas()
    {
        Start();
        // The ship brings a second bot, which digs out of step with the first: one is still
        // digging when the other empties the planet, and the next planet is chosen at once.
        Run("key K", "tap ListPanel/BusinessPrefab#1 UnlockNewFactory", "tap ListPanel/BusinessPrefab#1 UnlockManager",
            "tap Planets UnlockManager", "wait 30", "tap Cargo/cargoShip", "wait 16");
        Data.MineralsLeftInPlanet = 1;
        Run("wait 1");
        Assert.True(Shown("GameUI/planetEmpty"));
        Run("tap GameUI/planetEmpty/nextPlanetBtn");
        Assert.Equal(2, Data.PlanetNr);
        Assert.Equal(20000, Data.PlanetMineralsMax);
        Assert.Equal(20000, Data.MineralsLeftInPlanet);
        Assert.Equal(0, Data.BotsInPlanet);
        Assert.False(Data.PlanetManager);
        Assert.True(Shown("GameUI/planetManagerBtn"));
        Assert.False(Shown("GameUI/planetEmpty"));
        Assert.Equal(Color.white, Component<Text>("GameUI/mineralsLeftInPlanet").color);
        Assert.Equal("2", Text("GameUI/planetNrText"));
        // The pictures switch halfway through the planet's nextPlanet clip, by its event.
        Assert.Equal("planetSprites[0]", Sprite("Planets/planet/planetImage"));
        Run("wait 1.5");
        Assert.Equal("planetSprites[1]", Sprite("Planets/planet/planetImage"));
        Assert.Equal("planetSprites[2]", Sprite("Planets/planet/planetImage#2"));
        // The bots that the ship brings don't dig without the manager.
        Run("tap Cargo/cargoShip", "wait 30");
        Assert.Equal(5, Data.BotsInPlanet);
        Assert.Equal(20000, Data.MineralsLeftInPlanet);

        Data.PlanetNr = 10;
        Data.MineralsLeftInPlanet = 1;
        Run("tap GameUI/collectMineralsBtn", "wait 4", "tap GameUI/planetEmpty/nextPlanetBtn", "wait 0.5");
        Assert.Equal(11, Data.PlanetNr);
        Assert.InRange(Component<Image>("Planets/newAreaBg").color.a, 0.01f, 0.5f);
        Run("wait 2");
        Assert.Equal(1f, Component<Image>("Planets/newAreaBg").color.a);
        Assert.Equal("bgArea1", Sprite("Planets/background"));
        Assert.Equal("planetSprites_1[2]", Sprite("Planets/planet/planetImage"));
        Assert.Equal("planetSprites_1[3]", Sprite("Planets/planet/planetImage#2"));
    }

    [Fact]
    public void BotsUpgrade_ShowsPreviewsChargesThePriceAndStopsAtTheCap()
    {
        Start();
        Run("key K", "tap Planets OpenBotsUpgradePanel");
        Assert.True(Shown("GameUI/botsUpgradePanel"));
        Assert.Equal("+0", Text(Panel + "nextbotsloadCapTxt"));
        Assert.Equal("29", Text(Panel + "botsUpgradeBtnTxt"));
        Run("tap " + Panel + "stepBtn#2");
        Assert.Equal("Level up x10", Text(Panel + "botsBuyxWhatTxt"));
        Assert.Equal("+1", Text(Panel + "nextbotsloadCapTxt"));
        Assert.Equal(MoneyFormat.Default(Math.Round(Levels(1, 10))), Text(Panel + "botsUpgradeBtnTxt"));
        double money = Data.CurrentBalanceOfMoney;
        Run("tap " + Panel + "botsUpgradeBtn");
        Assert.Equal(money - Levels(1, 10), Data.CurrentBalanceOfMoney, 6);
        Assert.Equal(11, Data.BotsLevel);
        Assert.Equal(1, Data.BotsBonusLevel);
        Assert.Equal(2, Data.BotsLoadCap);
        Assert.Equal(3.7 * Math.Pow(0.99, 10), Data.BotsMiningTime, 4);
        Assert.Equal(7.4f / Data.BotsMiningTime, Component<Animator>("Cargo/bot").speed, 4);
        Assert.Equal("Next boost at level 25", Text(Panel + "botsUpgradePanelProgressTxt"));

        Data.BotsLevel = 248;
        Data.BotsBonusLevel = 5;
        Run("key L", "tap " + Panel + "stepBtn#2", "tap " + Panel + "botsUpgradeBtn");
        Assert.Equal(250, Data.BotsLevel);
        Assert.Equal(5, Data.BotsBonusLevel);
        Assert.Equal(4, Data.BotsLoadCap);
        Assert.Equal("MAX", Text(Panel + "nextbotsloadCapTxt"));
        Assert.False(Shown(Panel + "botsUpgradeBtn"));
        money = Data.CurrentBalanceOfMoney;
        Run("tap " + Panel + "botsUpgradeBtn");
        Assert.Equal(250, Data.BotsLevel);
        Assert.Equal(money, Data.CurrentBalanceOfMoney);
    }

    [Fact]
    public void PlanetManager_IsPaidOnceThenBotsDigByThemselves()
    {
        Start();
        Run("key K");
        double money = Data.CurrentBalanceOfMoney;
        Run("tap Planets UnlockManager", "tap Planets UnlockManager");
        Assert.Equal(money - Data.PlanetManagerCost, Data.CurrentBalanceOfMoney);
        Assert.True(Data.PlanetManager);
        Assert.False(Shown("GameUI/collectMineralsBtn"));
        Assert.True(Shown("GameUI/planetManagerImage"));
        // Two digs of 3.7 s, one mineral each, with no tap.
        Run("wait 8");
        Assert.Equal(money - Data.PlanetManagerCost + 2, Data.CurrentBalanceOfMoney);
        Assert.Equal(9998, Data.MineralsLeftInPlanet);
    }

    /// <summary>x1 prices one level; x10 and x50 sum that many levels, fewer below the cap of 250;
    /// max sums what the money pays for; at the cap every mode shows one level.</summary>
    [Fact]
    public void NextBotUpgradeCost_SumsTheLevelsOfEachModeUpToTheCap()
    {
        Start();
        Run("key K", "tap Planets OpenBotsUpgradePanel");
        void Check(string mode, double price, int increment)
        {
            Run("tap " + Panel + "stepBtn#" + mode);
            Assert.Equal(price, Handler.NextBotUpgradeCost, price * 1e-12);
            Assert.Equal(increment, Handler.botslevelIncrement);
        }
        Check("1", Level(1), 1);
        Check("2", Levels(1, 10), 10);
        Check("3", Levels(1, 50), 50);
        int n = Enumerable.Range(1, 50).First(i => Levels(1, i + 1) > Data.CurrentBalanceOfMoney);
        Check("4", Levels(1, n), n);
        Data.BotsLevel = 245;
        Data.BotsBonusLevel = 5;
        Run("key L");
        Check("2", Levels(245, 5), 5);
        Check("3", Levels(245, 5), 5);
        Check("4", Levels(245, 5), 5);
        Data.BotsLevel = 250;
        Check("1", Level(250), 1);
        Check("2", Level(250), 1);
        Check("3", Level(250), 1);
        Check("4", Level(250), 1);
    }

    /// <summary>From level 8, max mode buys 17 levels to threshold 25, passing 10: the load cap
    /// doubles twice, and the next level (26) doubles nothing.</summary>
    [Fact]
    public void BuyBotsUpgrade_CountsEveryThresholdReachedOnce()
    {
        Start();
        Data.BotsLevel = 8;
        Data.CurrentBalanceOfMoney = Levels(8, 17) + 1;
        Run("tap Planets OpenBotsUpgradePanel", "tap " + Panel + "stepBtn#4", "tap " + Panel + "botsUpgradeBtn");
        Assert.Equal(25, Data.BotsLevel);
        Assert.Equal(2, Data.BotsBonusLevel);
        Assert.Equal(4, Data.BotsLoadCap);
        Run("key K", "tap " + Panel + "stepBtn#1", "tap " + Panel + "botsUpgradeBtn");
        Assert.Equal(26, Data.BotsLevel);
        Assert.Equal(2, Data.BotsBonusLevel);
        Assert.Equal(4, Data.BotsLoadCap);
    }

    /// <summary>Issue 13: money that comes while the panel is open refreshes it, so the next max buy
    /// applies the gains of the levels it buys, not those of the buy before.</summary>
    [Fact]
    public void BuyBotsUpgrade_AfterMoneyCameWithThePanelOpen_AppliesTheGainsOfItsLevels()
    {
        Start();
        Data.CurrentBalanceOfMoney = 100000;
        Run("tap Planets OpenBotsUpgradePanel", "tap " + Panel + "stepBtn#4", "tap " + Panel + "botsUpgradeBtn", "key P", "tap " + Panel + "botsUpgradeBtn");
        Assert.Equal(Math.Pow(2, Data.BotsBonusLevel), Data.BotsLoadCap);
        Assert.Equal(3.7 * Math.Pow(0.99, Data.BotsLevel - 1), Data.BotsMiningTime, 4);
    }

    /// <summary>Each digging bot brings BotsInPlanet * BotsLoadCap * PrestigePoints / ActiveBots
    /// minerals, paid at PlanetMineralsPrice times the boosts (TotalBoost only when above 0). The
    /// last haul pays what is left, unrounded, once; the empty planet shows when the cargo is not
    /// at the base.</summary>
    [Theory]
    [InlineData(0)]
    [InlineData(3)]
    public void MineralsTransfered_PaysEachHaulThenTheLastPartialOne(int totalBoost)
    {
        Start();
        Run("key K", "tap ListPanel/BusinessPrefab#1 UnlockNewFactory", "tap ListPanel/BusinessPrefab#1 StartTimerClick", "wait 4.5");
        Run("tap Cargo/cargoShip", "wait 16");
        Assert.Equal(2, Data.ActiveBots);
        Run("tap Boosters DoubleMineralsPrice");
        Data.BotsInPlanet = 6;
        Data.BotsLoadCap = 2;
        Data.PrestigePoints = 3;
        Data.PlanetMineralsPrice = 1.5f;
        Data.TotalBoost = totalBoost;
        Data.IncomeX2Booster = 2;
        double boost = 1.5 * Math.Max(totalBoost, 1) * 2 * 2;
        double money = Data.CurrentBalanceOfMoney, minerals = Data.MineralsLeftInPlanet;
        Run("tap Planets CollectMinerals", "wait 4");
        Assert.Equal(minerals - 2 * 18, Data.MineralsLeftInPlanet, 9);
        Assert.Equal(money + 2 * 18 * boost, Data.CurrentBalanceOfMoney, 9);

        money = Data.CurrentBalanceOfMoney;
        Data.MineralsLeftInPlanet = 2.3;
        Component<Cargo>("Cargo").cargoIsNearBase = true;
        Run("tap Planets CollectMinerals", "wait 4");
        Assert.Equal(money + 2.3 * boost, Data.CurrentBalanceOfMoney, 9);
        Assert.Equal(0, Data.MineralsLeftInPlanet);
        Assert.Equal(Color.red, Component<Text>("GameUI/mineralsLeftInPlanet").color);
        Assert.False(Shown("GameUI/planetEmpty"));
        Component<Cargo>("Cargo").cargoIsNearBase = false;
        Run("wait 0.1");
        Assert.True(Shown("GameUI/planetEmpty"));
    }
}
