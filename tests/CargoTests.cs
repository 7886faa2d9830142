using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 10-12 (cargo run, upgrades, manager) and the cargo prices and bonus thresholds.</summary>
public class CargoTests : GameTest
{
    const string Shop = "GameUI/cargoShopPanel/";

    GameHandler Handler => GameHandler.instance;

    double Level(int level) => Data.CargoInitialPrice * Math.Pow(Data.CargoCostMultiplier, level);

    double Levels(int from, int count) => Enumerable.Range(from, count).Sum(Level);

    /// <summary>Factory 1 bought with its manager, so it keeps making bots.</summary>
    void StartWithFactory()
    {
        Start();
        Run("key K", "tap ListPanel/BusinessPrefab#1 UnlockNewFactory", "tap ListPanel/BusinessPrefab#1 UnlockManager", "wait 30");
    }

    [Fact]
    public void CargoRun_CarriesUpToItsCapacityThroughThePortalOntoThePlanet()
    {
        StartWithFactory();
        BusinessModel factory = Data.Businesses[0];
        Assert.True(factory.BotsProduced > Data.CargoTransferAmount);
        Run("tap Cargo/cargoShip", "wait 7");
        Assert.Equal(Data.CargoTransferAmount, Handler.TakenCargo);
        Assert.Equal("5", Text("Cargo/cargoShip/cargoText"));
        Assert.True(factory.BotsProduced > 0);
        Assert.False(Component<Button>("Cargo/cargoShip").enabled);
        // A second tap on the ship while it flies starts no second run.
        Run("tap Cargo/cargoShip");
        Run("wait 4");
        Assert.False(Component<Image>("Cargo/cargoShip").enabled);
        Run("wait 8");
        Assert.Equal(1 + 5, Data.BotsInPlanet);
        Assert.Equal(2, Data.ActiveBots);
        Assert.Equal("6", Text("GameUI/botsOnPlanetText"));
        Assert.Equal(0, Handler.TakenCargo);
        Assert.True(Component<Button>("Cargo/cargoShip").enabled);

        // Less than a bot left, as after a part load: no run starts, and the ship takes taps.
        factory.BotsProduced = 0.65;
        Run("tap Cargo/cargoShip", "wait 0.1");
        Assert.True(Component<Button>("Cargo/cargoShip").enabled);
    }

    /// <summary>Every factory holds bots, and the second one fills the ship to a capacity that
    /// 1.17 plus the free space misses by a rounding step: the ship still delivers.</summary>
    [Fact]
    public void CargoRun_FilledToTheBrimDelivers()
    {
        Start();
        Data.CargoTransferAmount = 18.082654517204286;
        foreach (BusinessModel factory in Data.Businesses)
        {
            factory.BotsProduced = 100;
        }
        Data.Businesses[0].BotsProduced = 1.17;
        Run("tap Cargo/cargoShip", "wait 30");
        Assert.Equal(1 + Data.CargoTransferAmount, Data.BotsInPlanet, 6);
        Assert.True(Component<Button>("Cargo/cargoShip").enabled);
    }

    [Fact]
    public void CargoUpgrades_ShowPreviewsChargeThePriceAndStopAtTheCap()
    {
        Start();
        Run("key K", "tap Cargo OpenCargoShop");
        Assert.True(Host.Find("GameUI/cargoShopPanel").activeSelf);
        Assert.Equal("Level: 1", Text(Shop + "cargoCurrentLevel"));
        Assert.Equal("+0.35", Text(Shop + "nextLoadCapTxt"));
        Assert.Equal("11", Text(Shop + "cargoUpgradeBtnTxt"));
        Run("tap " + Shop + "stepBtn#2");
        Assert.Equal("Level up x10", Text(Shop + "cargoBuyxWhatTxt"));
        Assert.Equal("233", Text(Shop + "cargoUpgradeBtnTxt"));
        // Ten levels of x1.07 and the bonus at level 10 doubling it: 5 * 1.07^10 * 2 - 5.
        Assert.Equal("+14.67", Text(Shop + "nextLoadCapTxt"));
        double money = Data.CurrentBalanceOfMoney;
        Run("tap " + Shop + "cargoUpgradeBtn");
        Assert.Equal(money - Levels(1, 10), Data.CurrentBalanceOfMoney, 6);
        Assert.Equal(11, Data.CargoLevel);
        Assert.Equal(1, Data.BonusGivingLevelIndexCargo);
        Assert.Equal(5 * Math.Pow(1.07, 10) * 2, Data.CargoTransferAmount, 3);
        Assert.Equal(5 * Math.Pow(1.07, 10) * 2, Data.CargoLoadSpeed, 3);
        Assert.Equal(2.2, Data.CargoSpeed, 4);
        Assert.Equal("Next boost at level 25", Text(Shop + "cargoUpgradePanelProgressTxt"));

        Data.CargoLevel = 248;
        Data.BonusGivingLevelIndexCargo = 6;
        Run("key L", "tap " + Shop + "stepBtn#2", "tap " + Shop + "cargoUpgradeBtn");
        Assert.Equal(250, Data.CargoLevel);
        Assert.Equal(6, Data.BonusGivingLevelIndexCargo);
        Assert.Equal("MAX", Text(Shop + "nextLoadCapTxt"));
        Assert.False(Host.Find(Shop + "cargoUpgradeBtn").activeSelf);
        money = Data.CurrentBalanceOfMoney;
        Run("tap " + Shop + "cargoUpgradeBtn");
        Assert.Equal(250, Data.CargoLevel);
        Assert.Equal(money, Data.CurrentBalanceOfMoney);
    }

    [Fact]
    public void CargoManager_IsPaidOnceThenTheShipRunsByItself()
    {
        StartWithFactory();
        double money = Data.CurrentBalanceOfMoney;
        Run("tap Cargo UnlockCargoManager", "tap Cargo UnlockCargoManager");
        Assert.Equal(money - Data.CargoManagerPrice, Data.CurrentBalanceOfMoney);
        Assert.True(Data.CargoManager);
        Assert.False(Component<Button>("Cargo/cargoShip").interactable);
        Run("wait 36");
        // Two runs of a full ship (5 bots each) without a tap.
        Assert.Equal(1 + 2 * 5, Data.BotsInPlanet);
        Assert.Equal(3, Data.ActiveBots);
    }

    /// <summary>x1 prices one level; x10 and x50 sum that many levels, fewer below the cap of 250;
    /// max sums what the money pays for; at the cap every mode shows one level.</summary>
    [Fact]
    public void NextCargoCost_SumsTheLevelsOfEachModeUpToTheCap()
    {
        Start();
        Run("key K", "tap Cargo OpenCargoShop");
        void Check(string mode, double price, int increment)
        {
            Run("tap " + Shop + "stepBtn#" + mode);
            Assert.Equal(price, Handler.NextCargoCost, price * 1e-12);
            Assert.Equal(increment, Handler.cargoShipLevelIncrement);
        }
        Check("1", Level(1), 1);
        Check("2", Levels(1, 10), 10);
        Assert.Equal(MoneyFormat.Default(Math.Round(Levels(1, 10))), Text(Shop + "cargoUpgradeBtnTxt"));
        Check("3", Levels(1, 50), 50);
        int n = Enumerable.Range(1, 50).First(i => Levels(1, i + 1) > Data.CurrentBalanceOfMoney);
        Check("4", Levels(1, n), n);
        Data.CargoLevel = 245;
        Data.BonusGivingLevelIndexCargo = 6;
        Run("key L");
        Check("2", Levels(245, 5), 5);
        Check("3", Levels(245, 5), 5);
        Check("4", Levels(245, 5), 5);
        Data.CargoLevel = 250;
        Check("1", Level(250), 1);
        Check("2", Level(250), 1);
        Check("3", Level(250), 1);
        Check("4", Level(250), 1);
    }

    /// <summary>Issue 8: from level 8, max mode buys 17 levels and lands on threshold 25, passing 10
    /// too; both count, so the next upgrade (26) gives no bonus again.</summary>
    [Fact]
    public void UpgradeCargo_CountsALevelEqualToAThresholdOnce()
    {
        Start();
        Data.CargoLevel = 8;
        Data.CurrentBalanceOfMoney = Levels(8, 17) + 1;
        Run("tap Cargo OpenCargoShop", "tap " + Shop + "stepBtn#4");
        Assert.Equal(17, Handler.cargoShipLevelIncrement);
        Run("tap " + Shop + "cargoUpgradeBtn");
        Assert.Equal(25, Data.CargoLevel);
        Assert.Equal(2, Data.BonusGivingLevelIndexCargo);
        double capacity = Data.CargoTransferAmount, loadSpeed = Data.CargoLoadSpeed;
        Assert.Equal(5 * Math.Pow(1.07, 17) * 4, capacity, 3);
        Run("key K", "tap " + Shop + "stepBtn#1", "tap " + Shop + "cargoUpgradeBtn");
        Assert.Equal(26, Data.CargoLevel);
        Assert.Equal(2, Data.BonusGivingLevelIndexCargo);
        Assert.Equal(capacity * 1.07, Data.CargoTransferAmount, 3);
        Assert.Equal(loadSpeed * 1.07, Data.CargoLoadSpeed, 3);
    }

    /// <summary>Issue 13: money that comes while the shop is open refreshes it, so the next max buy
    /// applies the gains of the levels it buys, not those of the buy before.</summary>
    [Fact]
    public void UpgradeCargo_AfterMoneyCameWithTheShopOpen_AppliesTheGainsOfItsLevels()
    {
        Start();
        Data.CurrentBalanceOfMoney = 100000;
        Run("tap Cargo OpenCargoShop", "tap " + Shop + "stepBtn#4", "tap " + Shop + "cargoUpgradeBtn", "key K", "tap " + Shop + "cargoUpgradeBtn");
        double capacity = 5 * Math.Pow(1.07, Data.CargoLevel - 1) * Math.Pow(2, Data.BonusGivingLevelIndexCargo);
        Assert.Equal(capacity, Data.CargoTransferAmount, capacity * 1e-5);
    }
}
