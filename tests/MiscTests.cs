/*
 * Checks the game's smaller features by starting the host, sending taps, keys and waits, then
 * reading shown texts, object states, PlayerPrefs and analytics lines from the captured output.
 * The sound switches and the tutorial are checked again after Close and Start, which shows they
 * persist in the test's data folder. Money is raised with the K, P, L and M keys. The last test
 * sets the balance 10000 short before pressing K, so the money text shows each amount through
 * MoneyFormat.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 24–30: sound, translation, analytics, test money, tutorial, clouds, instant income; MoneyFormat.</summary>
public class MiscTests : GameTest
{
    /// <summary>
    /// The path of factory 1's buy button followed by UnlockNewFactory, in the form the tap
    /// commands take.
    /// </summary>
    const string Unlock1 = "ListPanel/BusinessPrefab/PurchasePanel/Image/BuyBusinessButton UnlockNewFactory";

    /// <summary>
    /// activeSelf reads only the object's own flag, unlike FactoryTests, where a hidden parent also
    /// counts.
    /// </summary>
    bool Shown(string path) => Host.Find(path).activeSelf;

    [Fact]
    public void SoundAndMusic_TurnOffAndOnAndAreStored()
    {
        Start();
        AudioSource sfx = Component<AudioSource>("AudioHandler/myAudioSfx"), music = Component<AudioSource>("AudioHandler/myAudioMusic");
        Assert.Equal(new[] { "On", "On" }, new[] { Text("AudioHandler/textSoundsBtn"), Text("AudioHandler/textMusicBtn") });
        // By default effects play at full volume and music at 0.4.
        Assert.Equal(new[] { 1f, 0.4f }, new[] { sfx.volume, music.volume });
        Run("tap AudioHandler TurnSounds", "tap AudioHandler TurnMusic");
        Assert.Equal(new[] { "Off", "Off" }, new[] { Text("AudioHandler/textSoundsBtn"), Text("AudioHandler/textMusicBtn") });
        Assert.Equal(new[] { 0f, 0f }, new[] { sfx.volume, music.volume });
        Close();
        Start();
        // The restart builds new objects, so the music source is looked up again; the old sfx
        // reference is not checked after it.
        music = Component<AudioSource>("AudioHandler/myAudioMusic");
        Assert.Equal(new[] { "Off", "Off" }, new[] { Text("AudioHandler/textSoundsBtn"), Text("AudioHandler/textMusicBtn") });
        Assert.Equal(0f, music.volume);
        Run("tap AudioHandler TurnMusic");
        Assert.Equal("On", Text("AudioHandler/textMusicBtn"));
        Assert.Equal(0.4f, music.volume);
        // After the switches, the stored ints are 1 for the effects left off and 0 for the music
        // turned back on.
        Assert.Equal(new[] { 1, 0 }, new[] { PlayerPrefs.GetInt("SFX"), PlayerPrefs.GetInt("MSC") });
    }

    [Fact]
    public void Translation_LabelsAndDynamicTextsComeFromTheTable()
    {
        Start();
        Assert.Equal("Music", Text("AudioHandler/textMusicBtn/label"));
        Run("tap GameUI BoostersButtonClick");
        Assert.Equal("Boosters", Text("GameUI/boostersPanel/label"));
        Run("key K", "tap " + Unlock1, "tap ListPanel/BusinessPrefab OpenUpgradesPanel");
        Assert.Equal("Level: 1", Text("GameUI/factoryUpgradePanel/currentLevel"));
        Assert.Equal("Level up x1", Text("GameUI/factoryUpgradePanel/expandByTxt"));
    }

    [Fact]
    public void Translation_KeyMissingFromTheTableGivesTheKey()
    {
        Start();
        Assert.Equal("Dynamic.NotInTable", LocalizationManager.instace.TranslateDynamicText("Dynamic.NotInTable"));
        // The suffix is appended to the returned key.
        Assert.Equal("Dynamic.NotInTable: 2", LocalizationManager.instace.TranslateDynamicText("Dynamic.NotInTable", ": 2"));
    }

    [Fact]
    public void Analytics_EventsOnAdsPlanetsAndFactoryUnlocks()
    {
        Start();
        Run("tap AdManager PlayRewardedAd superCash", "key K", "tap " + Unlock1);
        // The last mineral dug, the empty planet's button goes to the next one.
        Data.MineralsLeftInPlanet = 1;
        Run("tap GameUI/collectMineralsBtn", "wait 4", "tap GameUI/planetEmpty/nextPlanetBtn", "wait 0.1");
        Assert.Contains("[analytics] ClickedRewardedAdButton value 1", output);
        Assert.Contains("[analytics] WatchedRewardedAd value 1 {whatAd=SuperCash}", output);
        Assert.Contains("[analytics] UnlockFabric_1 value 1", output);
        Assert.Contains("[analytics] ComeToPlanet value 1 {nr=2}", output);
    }

    [Fact]
    public void TestMoney_KeysAndTapsOnTheHiddenButtonAddMoney()
    {
        Start();
        double money = 0;
        // Each key adds its amount, and money += amount keeps the expected running total for the
        // assert.
        foreach (var (key, amount) in new[] { ("K", 10000), ("P", 1e7), ("L", 1e21), ("M", 1e50) })
        {
            Run("key " + key);
            Assert.Equal(money += amount, Data.CurrentBalanceOfMoney);
        }
        // Nine taps on the hidden button leave the balance unchanged.
        Run(Enumerable.Repeat("tap Boosters/freeGoldBtn TEMP", 9).ToArray());
        Assert.Equal(money, Data.CurrentBalanceOfMoney);
        // Six more taps, fifteen in all, add 60000 between them.
        Run(Enumerable.Repeat("tap Boosters/freeGoldBtn TEMP", 6).ToArray());
        Assert.Equal(money += 60000, Data.CurrentBalanceOfMoney);
        // The sixteenth tap adds 1e50.
        Run("tap Boosters/freeGoldBtn TEMP");
        Assert.Equal(money + 1e50, Data.CurrentBalanceOfMoney);
    }

    [Fact]
    public void Tutorial_GuidesTheFirstTapsThenNeverShowsAgain()
    {
        Start();
        // At start only the first hand shows.
        Assert.True(Shown("GameUI/tutorialHand") && !Shown("GameUI/tutorialHand#2"));
        Run("key K", "tap " + Unlock1, "tap ListPanel/BusinessPrefab StartTimerClick");
        // Once the factory is bought and its cycle started, the first hand gives way to the
        // second.
        Assert.True(!Shown("GameUI/tutorialHand") && Shown("GameUI/tutorialHand#2"));
        Run("wait 8", "tap Cargo/cargoShip");
        // The tap on the cargo ship after the cycle marks the tutorial watched and hides both
        // hands and the Tutorial object.
        Assert.True(Data.TutorialWatched);
        Assert.False(Shown("GameUI/tutorialHand") || Shown("GameUI/tutorialHand#2") || Shown("Tutorial"));
        Close();
        Start();
        // TutorialWatched is kept, so the restart shows none of them.
        Assert.False(Shown("GameUI/tutorialHand") || Shown("GameUI/tutorialHand#2") || Shown("Tutorial"));
    }

    [Fact]
    public void RotatingClouds_TurnWithoutEnd()
    {
        Start();
        Transform clouds = Host.Find("Planets/planet/clouds").transform;
        // 0.2 degrees a second: a whole turn takes 1800 s, then the next one starts.
        Run("wait 10");
        float z = clouds.eulerAngles.z;
        // 10 s at 0.2 degrees a second is 2 degrees; the range allows some drift.
        Assert.InRange(z, 1.8f, 2.4f);
        Run("wait 1800");
        // 1800 s more is one full turn, so eulerAngles.z, which wraps at 360, is back near z.
        Assert.Equal(z, clouds.eulerAngles.z, 0.2f);
        Run("wait 10");
        Assert.Equal(z + 2, clouds.eulerAngles.z, 0.2f);
    }

    [Fact]
    public void InstantIncome_OnlyWithThePlanetManagerAndWithTheBoosts()
    {
        Start();
        // Without the planet manager no income is counted.
        Assert.Equal(0, GameHandler.instance.InstantCash(60));
        Run("key P", "tap Planets UnlockManager");
        // One bot hauls 1 mineral worth 1 every 3.7 s.
        Assert.Equal(60 / 3.7, GameHandler.instance.InstantCash(60), 4);
        Data.TotalBoost = 4;
        Run("tap Boosters DoubleMineralsPrice");
        // The factor 8 is TotalBoost 4 times 2 for the doubled mineral price, about 129.73 for 60
        // s.
        Assert.Equal(8 * 60 / 3.7, GameHandler.instance.InstantCash(60), 4);
    }

    /// <summary>Every amount on the screen goes through MoneyFormat: the money text (Default) and
    /// a manager's price (NoSpaceATAll).</summary>
    [Fact]
    public void MoneyFormat_AmountsAsShown()
    {
        Start();
        // Below 1000 the amount keeps up to two decimals, so 987.654 shows 987.65. From 1000 up it
        // shows two decimals, and rounding carries into the next suffix: 999.996 shows 1.00 K and
        // 999999.999 shows 1.00 M. Past T the suffixes are letter pairs, such as aa for 1e15.
        var cases = new[] { (0, "0"), (12.5, "12.5"), (987.654, "987.65"), (999.996, "1.00 K"), (10000, "10.00 K"), (999999.999, "1.00 M"),
            (1.5e12, "1.50 T"), (1e15, "1.00 aa"), (2.5e21, "2.50 ac"), (1e93, "1.00 ba") };
        foreach (var (amount, shown) in cases)
        {
            // Setting the balance 10000 short and pressing K brings it to the case's amount
            // through the key, and the money text is read after that.
            Data.CurrentBalanceOfMoney = amount - 10000;
            Run("key K");
            Assert.Equal(shown, Text("GameUI/moneyText"));
        }
        Run("tap " + Unlock1);
        // The manager's price of 1000 shows as 1.00K, without the space the money text uses.
        Assert.Equal("1.00K", Text("ListPanel/BusinessPrefab/PurchasedPanel/UnlockManager/HireManagerTxt"));
    }
}
