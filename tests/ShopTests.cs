/*
 * Drives the daily gift, store purchases and daily deliveries through the GameTest host, then
 * reads the game data and UI to see what each step granted. Restart closes and starts the game
 * again, so the start-of-game checks run once more. Paid hands a completed purchase straight to
 * Purchaser.instance.ProcessPurchase. Chips totals the granted chips of one multiplier and
 * duration. Tests that move a timestamp back a day need Restart afterwards for the game to see a
 * new day.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 21–23: the daily gift, purchases and deliveries.</summary>
public class ShopTests : GameTest
{
    /// <summary>
    /// activeSelf reads the panel's own flag, whatever the state of its parents.
    /// </summary>
    bool GiftShown => Host.Find("GameUI/dailyBonusPanel").activeSelf;

    void Restart()
    {
        Close();
        Start();
        // The same half-second wait that the first gift test makes before it reads GiftShown, so
        // both starts are checked at the same point.
        Run("wait 0.5");
    }

    /// <summary>The store's answer that only a test may give: the product paid for.</summary>
    static void Paid(string id)
    {
        // The product carries only an id and a consumable type, and no store flow runs before it.
        // An id the game does not know, such as no_such_product, goes down the same path.
        Purchaser.instance.ProcessPurchase(new PurchaseEventArgs(new Product(id, ProductType.Consumable)));
    }

    int Chips(int x, float time)
    {
        // Counts only chips whose multiplier and time both match exactly. For example, Chips(2,
        // 600) adds up the amounts of x2 chips of 600 s. A null chip list counts as 0.
        return Data.Chips?.Where(c => c.xWhat == x && c.time == time).Sum(c => c.amount) ?? 0;
    }

    [Fact]
    public void DailyGift_OpensOnceADayAndPaysTheStreak()
    {
        Start();
        Run("wait 0.5");
        Assert.True(GiftShown);
        // The second tap must not pay again. From the starting 5, one claim ends at 25, and
        // RewardNr steps to 1.
        Run("tap DailyGift/claimReward TakeReward", "tap DailyGift/claimReward TakeReward");
        Assert.Equal(25, Data.SuperCashBalance);
        Assert.Equal(1, Data.RewardNr);
        Assert.Equal("Come back tomorrow", Text("DailyGift/buttonText"));

        // A start on the same day leaves the gift closed.
        Restart();
        Assert.False(GiftShown);
        // With the gift stamp a day back, the next start counts as a new day. That day's reward is
        // one x2 chip of 600 s, announced by boosterAddedPanel.
        Data.TimeStampGift = DateTime.Now.AddDays(-1);
        Restart();
        Assert.True(GiftShown);
        Run("tap DailyGift/claimReward TakeReward");
        Assert.Equal(1, Chips(2, 600));
        Assert.Equal(2, Data.RewardNr);
        Assert.True(Host.Find("GameUI/boosterAddedPanel").activeSelf);
    }

    [Theory]
    [InlineData(2, 25, 0, 3)]
    [InlineData(9, 0, 10, 10)]
    [InlineData(13, 0, 50, 0)]
    public void DailyGift_RewardOfEachDayAndWrapAfterFourteen(int day, int superCash, int chip, int next)
    {
        // Each row sets RewardNr before claiming. superCash is added to the starting 5, chip is
        // the multiplier of a 600 s chip (0 for none), and next is RewardNr after the claim. Day
        // 13 goes back to 0.
        Start();
        Data.RewardNr = day;
        Run("tap DailyGift/claimReward TakeReward");
        Assert.Equal(5 + superCash, Data.SuperCashBalance);
        // With chip 0, Chips(0, 600) matches nothing, so the expectation is 0.
        Assert.Equal(chip == 0 ? 0 : 1, Chips(chip, 600));
        Assert.Equal(next, Data.RewardNr);
    }

    [Fact]
    public void Purchases_StoreAnswersUnpaidAndAPaidOneGrantsItsGoods()
    {
        Start();
        // The tap with no payment leaves the balance at 5 and logs OnPurchaseFailed for
        // dollars_300. Only the later Paid call grants the 300, shown as 305.
        Run("tap Purchaser BuyDollars300");
        Assert.Equal(5, Data.SuperCashBalance);
        Assert.Contains(output, l => l.StartsWith("OnPurchaseFailed") && l.Contains("dollars_300"));
        Paid("dollars_300");
        Assert.Equal("305", Text("GameUI/superCashText"));
    }

    [Fact]
    public void ProcessPurchase_GrantsEachKindOfProduct()
    {
        Start();
        Paid("dollars_1700");
        Assert.Equal(1705, Data.SuperCashBalance);
        Assert.Equal(0, Chips(50, 300));
        // From the second purchase on, each adds an x50 chip of 300 s.
        Paid("grand_offer_1");
        // grand_offer_1 adds 5000 super cash (1705 to 6705) and the chips listed below, sets GO_1
        // in PlayerPrefs and hides grandOfferIcon. The array order is x50, x10, x4 and x2 of 3600
        // s, then x50 of 300 s.
        Assert.Equal(6705, Data.SuperCashBalance);
        Assert.Equal(new[] { 1, 10, 10, 10, 1 }, new[] { Chips(50, 3600), Chips(10, 3600), Chips(4, 3600), Chips(2, 3600), Chips(50, 300) });
        Assert.Equal(1, PlayerPrefs.GetInt("GO_1"));
        Assert.False(Host.Find("GameUI/grandOfferIcon").activeSelf);
        // grand_offer_2 adds 2400 (6705 to 9105) and five more x10, x4 and x2 chips. The x50 of
        // 3600 s stays at 1, and a second x50 of 300 s arrives.
        Paid("grand_offer_2");
        Assert.Equal(9105, Data.SuperCashBalance);
        Assert.Equal(new[] { 1, 15, 15, 15, 2 }, new[] { Chips(50, 3600), Chips(10, 3600), Chips(4, 3600), Chips(2, 3600), Chips(50, 300) });
        // x2_offline_forever raises only the offline multiplier; online_offline_forever then
        // raises income as well.
        Paid("x2_offline_forever");
        Assert.Equal(2, Data.OfflineX2Booster);
        Assert.Equal(1, Data.IncomeX2Booster);
        Paid("online_offline_forever");
        Assert.Equal(2, Data.IncomeX2Booster);
        // everyday_300 starts six days of premium delivery, shows 300 and makes shopItem#9 no
        // longer clickable.
        Paid("everyday_300");
        Assert.Equal(6, Data.DaysLeftPremiumDelivery);
        Assert.Equal("300", Text("GameUI/cashTxtPremium"));
        Assert.False(Component<Button>("GameUI/shopItem#9").interactable);
        // An unknown id grants nothing, so the balance stays at 9105.
        Paid("no_such_product");
        Assert.Equal(9105, Data.SuperCashBalance);
    }

    [Fact]
    public void Purchases_OwnedProductsAreRestoredFromReceiptsOnStart()
    {
        foreach (string id in new[] { "online_offline_forever", "everyday_100", "everyday_300" })
        {
            // The products are marked owned before Start, so the game finds them when it starts.
            StandInStore.MarkOwned(id);
        }
        // Reset sits in finally, so the owned marks are cleared even when Start or the wait
        // throws. The asserts come after it because the restored values are already in Data by
        // then.
        try
        {
            Start();
            Run("wait 3");
        }
        finally
        {
            StandInStore.Reset();
        }
        // online_offline_forever sets both multipliers to 2. Each everyday product gives six days,
        // shopItem#10 is disabled and idleHave is shown.
        Assert.Equal(2, Data.IncomeX2Booster);
        Assert.Equal(2, Data.OfflineX2Booster);
        Assert.Equal(6, Data.DaysLeftDailyDelivery);
        Assert.Equal(6, Data.DaysLeftPremiumDelivery);
        Assert.False(Component<Button>("GameUI/shopItem#10").interactable);
        Assert.True(Host.Find("GameUI/idleHave").activeSelf);
    }

    [Fact]
    public void Deliveries_EachNewDayCountsDownAndAddsCash()
    {
        Start();
        Paid("everyday_100");
        Assert.Equal("100", Text("GameUI/cashTxtDaily"));
        // After buying everyday_100, the daily stamp is moved a day back. The restart then takes
        // one day off (6 to 5) and adds a day's 100 (100 to 200).
        Data.TimeStampDailyDelivery = DateTime.Now.AddDays(-1);
        Restart();
        Assert.Equal(5, Data.DaysLeftDailyDelivery);
        Assert.Equal(200, Data.DailyDeliveryCash);
        Assert.Equal("200", Text("GameUI/cashTxtDaily"));
    }

    [Fact]
    public void Deliveries_DaysAreCountedAcrossTheYearsEnd()
    {
        Start();
        // The stamp sits late in the previous year, and days is the count of whole calendar days
        // from it to today. The expected values only hold if the count runs through the new year.
        DateTime lastYear = new DateTime(DateTime.Now.Year - 1, 12, 30);
        int days = (DateTime.Now.Date - lastYear).Days;
        // The daily delivery has 1000 days left, so it can pay for every elapsed day: 100 per day
        // and 1000 - days left. The premium one has only 6 left, so it pays six days of 300 (1800)
        // and stops at 0.
        Data.TimeStampDailyDelivery = Data.TimeStampPremiumDelivery = lastYear;
        Data.DaysLeftDailyDelivery = 1000;
        Data.DaysLeftPremiumDelivery = 6;
        Restart();
        // The daily stamp moves to today once the days are paid.
        Assert.Equal(1000 - days, Data.DaysLeftDailyDelivery);
        Assert.Equal(100 * days, Data.DailyDeliveryCash);
        Assert.Equal(0, Data.DaysLeftPremiumDelivery);
        Assert.Equal(1800, Data.PremiumDeliveryCash);
        Assert.Equal(DateTime.Now.Date, Data.TimeStampDailyDelivery.Date);
    }
}
