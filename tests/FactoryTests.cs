/*
 * Drives the factory rows and the factory upgrade panel through host commands, then checks prices,
 * bundle bonuses and managers against values rebuilt in the test. Row, Buy and Expand turn a
 * factory number or a step mode into command paths. Price rebuilds factory 1's summed level cost,
 * so the upgrade price assertions compare with one formula. Money comes from the K, P and L keys
 * or from setting the balance directly. The two theories also set the level and bonus index
 * directly before driving the handler.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 6-9 (unlock a factory, make bots by hand, upgrade a factory, factory manager) and the price and threshold rules under them.</summary>
public class FactoryTests : GameTest
{
    const string Panel = "GameUI/factoryUpgradePanel/";

    /// <summary>
    /// Row 1 has no suffix and later rows add "#n", so Row(1) is "ListPanel/BusinessPrefab" and
    /// Row(3) is "ListPanel/BusinessPrefab#3".
    /// </summary>
    public static string Row(int n) => "ListPanel/BusinessPrefab" + (n > 1 ? "#" + n : "");

    /// <summary>A tap on factory n's buy button.</summary>
    public static string Buy(int n) => "tap " + Row(n) + "/PurchasePanel/Image/BuyBusinessButton UnlockNewFactory";

    /// <summary>
    /// Mode 1 maps to expandBtn and 999 to expandBtnMax; any other count is appended, so 10 gives
    /// expandBtn10.
    /// </summary>
    static string Expand(int mode) => "tap " + Panel + (mode == 1 ? "expandBtn" : mode == 999 ? "expandBtnMax" : "expandBtn" + mode);

    /// <summary>Factory 1's price of levels from to to - 1, each BaseCost × CostMultiplier^level.</summary>
    static double Price(int from, int to) => Enumerable.Range(from, to - from).Sum(k => 4 * (double)(float)Math.Pow(1.07f, k));

    /// <summary>
    /// activeInHierarchy is false when the object or any parent is inactive, so a panel hidden
    /// through its parent counts as not shown.
    /// </summary>
    bool Shown(string path) => Host.Find(path).activeInHierarchy;

    [Fact]
    public void UnlockFactory_PaysOpensTheNext_NoticeWithoutMoney_RatePromptOfferAndEvent()
    {
        Start();
        // With no money yet the buy is refused: the count stays 0 and the not-enough-gold notice
        // opens.
        Run(Buy(1));
        Assert.Equal(0, Data.Businesses[0].BusinessCount);
        Assert.True(Shown("GameUI/notEnoughGoldPanel"));
        // K adds 10000. Buy(3) comes before row 3 is open, so only factory 1 is bought, for 4.
        Run("key K", Buy(3), Buy(1));
        Assert.Equal(new[] { 1, 0, 0 }, Data.Businesses.Take(3).Select(b => b.BusinessCount));
        Assert.Equal(9996, Data.CurrentBalanceOfMoney);
        // Buying factory 1 makes row 2's button usable while row 3 stays locked.
        Assert.Equal(new[] { true, true, false }, Enumerable.Range(1, 3).Select(n => Component<BusinessUI>(Row(n)).BuyBusinessButton.interactable));
        Assert.Contains(output, l => l.StartsWith("[analytics] UnlockFabric_1 "));
        Run(Buy(2), Buy(3));
        Assert.True(GameUI.instance.specialOffers[1].activeSelf);
        // The dialog is closed before factory 4 is bought, and the rate prompt is checked a second
        // later.
        Run("tap GameUI DialogClose", Buy(4), "wait 1");
        Assert.True(Shown("GameUI/rateGamePanel"));
        // The first four factories cost 4, 60, 720 and 8640, which leaves 576.
        Assert.Equal(10000 - 4 - 60 - 720 - 8640, Data.CurrentBalanceOfMoney);
    }

    [Fact]
    public void MakeBotsByHand_EachTapMakesProfitTimesBundlesOnce()
    {
        Start();
        Run("key K", Buy(1));
        BusinessModel factory = Data.Businesses[0];
        // Set directly so that one cycle yields BaseProfit × TotalBundles = 7 × 3 = 21 bots.
        factory.TotalBundles = 3;
        factory.BaseProfit = 7;
        // A second tap during the cycle is ignored.
        string tap = "tap " + Row(1) + " StartTimerClick";
        Run(tap, tap, "wait 8");
        Assert.Equal(21, factory.BotsProduced);
        Assert.Equal("21", Text(Row(1) + "/PurchasedPanel/StoreBotsProduced"));
        // A tap after the cycle ends starts a new one, which adds another 21.
        Run(tap, "wait 8");
        Assert.Equal(42, factory.BotsProduced);
    }

    [Fact]
    public void UpgradeFactory_StepsPricesAndThresholdBonusesUpToLevel100()
    {
        Start();
        Run("key P", Buy(1), "tap " + Row(1) + " OpenUpgradesPanel");
        Assert.True(Shown("GameUI/factoryUpgradePanel"));
        BusinessModel factory = Data.Businesses[0];
        // Each index pairs a step with its expected level and bundles. x1 takes level 1 to 2, x10
        // passes threshold 10, and x50 from 12 to 62 passes 25 and 50. Max stops at the cap of 100
        // and passes 100 on the way.
        int[] steps = { 1, 10, 50, 999 };
        int[] levels = { 2, 12, 62, 100 };
        int[] bundles = { 1, 2, 4, 5 };
        for (int i = 0; i < steps.Length; i++)
        {
            int from = factory.BusinessCount;
            double price = Price(from, levels[i]);
            Run(Expand(steps[i]));
            // The price text starts with a space and shows the sum rounded to a whole number.
            Assert.Equal(" " + MoneyFormat.Default(Math.Round(price)), Text(Panel + "upgradeBtnTxt"));
            // Mode x1 shows x1; the others show the levels actually bought, such as x38 for max
            // from 62.
            Assert.EndsWith(" x" + (steps[i] == 1 ? 1 : levels[i] - from), Text(Panel + "expandByTxt"));
            // Shows the bundles this buy would add, for example +2 for the x50 step from 2
            // bundles.
            Assert.Equal("+" + (bundles[i] - factory.TotalBundles), Text(Panel + "nextTotalBundles"));
            double money = Data.CurrentBalanceOfMoney;
            Run("tap " + Panel + "upgradeBtn");
            Assert.Equal(levels[i], factory.BusinessCount);
            Assert.Equal(money - price, Data.CurrentBalanceOfMoney, 3);
            Assert.Equal(bundles[i], factory.TotalBundles);
            // Each bundle past the first cuts the cycle to 0.8 of itself: at 5 bundles it is 2 ×
            // 0.8^4 = 0.8192 s.
            Assert.Equal(2 * Math.Pow(0.8, bundles[i] - 1), factory.TimerInSeconds, 4);
        }
        Assert.False(Shown(Panel + "upgradeBtn"));
        Assert.Equal("MAX", Text(Panel + "nextTotalBundles"));
        // Money that comes brings neither button back, and their calls buy and charge nothing.
        Run("key K");
        Assert.False(Shown(Panel + "upgradeBtn"));
        Assert.False(Shown(Panel + "rewardFactoryBtn"));
        foreach (int mode in new[] { 1, 10 })
        {
            double money = Data.CurrentBalanceOfMoney;
            Run(Expand(mode));
            // Calling the listeners directly reaches the buy and reward handlers even though their
            // buttons are hidden.
            GameUI.instance.upgradeBtn.onClick.Invoke();
            GameUI.instance.rewardFactoryBtn.GetComponent<Button>().onClick.Invoke();
            Run("wait 0.1");
            Assert.Equal(100, factory.BusinessCount);
            Assert.Equal(money, Data.CurrentBalanceOfMoney);
        }
    }

    [Fact]
    public void FactoryManager_PaidOnce_ThenTheFactoryProducesByItself()
    {
        Start();
        Run("key K", Buy(1));
        string hire = "tap " + Row(1) + "/PurchasedPanel/UnlockManager UnlockManager";
        Run(hire, hire);
        Assert.True(Data.Businesses[0].ManagerUnlocked);
        Assert.Equal(10000 - 4 - 1000, Data.CurrentBalanceOfMoney);
        Assert.True(Shown(Row(1) + "/PurchasedPanel/hiredManager"));
        Run("wait 10");
        Assert.Equal(4, Data.Businesses[0].BotsProduced);
        // After a restart it goes on from the start.
        Close();
        Start();
        Run("wait 10");
        // The count is the 4 kept bots plus what the restarted manager makes in 10 s; the range
        // leaves room for start-up timing.
        Assert.InRange(Data.Businesses[0].BotsProduced, 8, 9);
    }

    /// <summary>
    /// Cases read as mode, start level, money, end level and increment. Max with 100 money from
    /// level 0 buys 14 levels for about 90.2, since a fifteenth would bring the sum to about 100.5.
    /// With money 1, max still prices one level. x10 at level 100 prices one level. In x1 mode
    /// levelIncrement stays 0.
    /// </summary>
    [Theory]
    [InlineData(1, 5, 0, 6, 0)]
    [InlineData(10, 0, 0, 10, 10)]
    [InlineData(10, 95, 0, 100, 5)]
    [InlineData(50, 80, 0, 100, 20)]
    [InlineData(999, 0, 100, 14, 14)]
    [InlineData(999, 0, 1, 1, 1)]
    [InlineData(999, 95, 1e9, 100, 5)]
    [InlineData(10, 100, 0, 101, 1)]
    public void NextStoreCost_SumsTheStepsLevels_UpToTheMoneyOrTheCap(int mode, int level, double money, int to, int increment)
    {
        Start();
        // The level, balance and mode are set directly, so NextStoreCost and levelIncrement are
        // read without opening the panel.
        BusinessHandler factory = Component<BusinessHandler>(Row(1));
        factory.BusinessInfo.BusinessCount = level;
        Data.CurrentBalanceOfMoney = money;
        GameHandler.instance.xWhatFactory = mode;
        Assert.Equal(Price(level, to), factory.NextStoreCost, 6);
        Assert.Equal(increment, factory.levelIncrement);
    }

    [Theory]
    [InlineData(8, 1, 9, 0)]
    [InlineData(9, 1, 10, 1)]
    [InlineData(20, 10, 30, 1)]
    [InlineData(20, 50, 70, 2)]
    [InlineData(1, 999, 100, 4)]
    [InlineData(99, 1, 100, 1)]
    public void BuyStore_EachThresholdPassedAddsABundleAndSpeedsUp(int from, int mode, int to, int passed)
    {
        Start();
        Run("key L", Buy(1));
        BusinessHandler factory = Component<BusinessHandler>(Row(1));
        BusinessModel info = factory.BusinessInfo;
        info.BusinessCount = from;
        // Points the bonus index at the first threshold above the start level. The cases count
        // thresholds at 10, 25, 50 and 100 as passed.
        info.BonusGivingLevelBots = Array.FindIndex(factory.BonusGiver, t => t > from);
        Run("tap " + Row(1) + " OpenUpgradesPanel", Expand(mode), "tap " + Panel + "upgradeBtn");
        Assert.Equal(to, info.BusinessCount);
        Assert.Equal(1 + passed, info.TotalBundles);
        Assert.Equal(2 * Math.Pow(0.8, passed), info.TimerInSeconds, 4);
        // The animation speed follows the cycle: one threshold gives 1.6 s and a speed of 5 / 1.6
        // = 3.125.
        Assert.Equal(5 / info.TimerInSeconds, factory.myAnimator.speed, 4);
        // At 100 no threshold lies above, so FindIndex would give -1; the index is checked only
        // below the cap.
        if (to < 100)
        {
            Assert.Equal(Array.FindIndex(factory.BonusGiver, t => t > to), info.BonusGivingLevelBots);
        }
    }
}
