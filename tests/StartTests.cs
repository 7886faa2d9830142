/*
 * Runs launch, new game, save and load, offline earnings, notifications and the balance-sheet
 * download through the GameTest host, checking PlayerPrefs, the game data and the UI after each
 * step. Bundled is the sheet shipped in Resources. It is the expected Config whenever no matching
 * download replaces it. Away closes the game, rewrites only the TimeStamp inside the saved
 * GameData JSON to some seconds ago, and starts again, so that start handles that span as time
 * away. Most tests build their state with Run command strings, then set Data fields directly
 * before the step under test.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

#pragma warning disable SYSLIB0011

/// <summary>Jobs 1-5 (launch, new game, save and load, offline earnings, notifications) and the loading rules under them.</summary>
public class StartTests : GameTest
{
    /// <summary>
    /// The resource is cast to TextAsset and its text compared as a whole with the saved Config.
    /// </summary>
    static string Bundled => ((TextAsset)Resources.Load("Balance - SCV Balance(1)")).text;

    /// <summary>
    /// activeInHierarchy counts an object under a hidden parent as hidden.
    /// </summary>
    bool Shown(string path) => Host.Find(path).activeInHierarchy;

    /// <summary>Time away: the app is closed, its save is dated seconds back, and it starts again.</summary>
    void Away(double seconds)
    {
        // The save is edited only after Close, so the new TimeStamp is what the following Start
        // reads.
        Close();
        // Only TimeStamp is replaced, and every other saved field stays as it was. For example,
        // Away(600) dates the save ten minutes back.
        JObject game = JObject.Parse(PlayerPrefs.GetString("GameData"));
        game["TimeStamp"] = DateTime.Now.AddSeconds(-seconds);
        PlayerPrefs.SetString("GameData", game.ToString());
        Start();
    }

    [Fact]
    public void Launch_LoadingBarFillsShipFollowsGameOpensWithBundledSheet()
    {
        Start();
        Assert.Equal("Game", Engine.ActiveSceneName);
        Assert.Equal(Bundled, PlayerPrefs.GetString("Config"));
        // The loading scene again, frame by frame: the ship follows the bar one frame behind.
        Close();
        // Scene 0 is loaded again and stepped one frame at a time, for at most 100 frames, while
        // the active scene is still Loading.
        Engine.LoadScene(0);
        Image bar = Component<Image>("LoadGame/filler");
        Transform ship = Host.Find("LoadGame/ship").transform;
        var fills = new List<float>();
        for (int i = 0; i < 100 && Engine.ActiveSceneName == "Loading"; i++)
        {
            Engine.Frame();
            fills.Add(bar.fillAmount);
            // The ship's x is the previous frame's fill times 505, minus 250, and -250 on the
            // first frame. For example, a fill of 0.5 puts the ship at 2.5 on the next frame.
            Assert.Equal(i == 0 ? -250f : fills[i - 1] * 505f - 250f, ((RectTransform)ship).anchoredPosition.x, 3);
        }
        Assert.Equal("Game", Engine.ActiveSceneName);
        // The last entry is the frame that switched to Game. The one before it is the last loading
        // frame, whose fill must be between 0.85 and 0.9.
        Assert.InRange(fills[fills.Count - 2], 0.85f, 0.9f);
        // Sorting leaves the list unchanged only when no fill is lower than the one before it.
        Assert.Equal(fills.OrderBy(f => f), fills);
    }

    [Fact]
    public void NewGame_DefaultsFromTheSheet_FifteenRows_OnlyTheFirstBuyable()
    {
        // On a device whose locale writes decimals with a comma, the sheet's points read the same.
        CultureInfo culture = CultureInfo.CurrentCulture;
        // A clone of the invariant culture with comma decimals and dot grouping is made current
        // for the start only.
        var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        comma.NumberFormat.NumberDecimalSeparator = ",";
        comma.NumberFormat.NumberGroupSeparator = ".";
        CultureInfo.CurrentCulture = comma;
        try
        {
            Start();
        }
        finally
        {
            // The culture is restored in finally, so a failing Start does not leave other tests
            // under the comma culture.
            CultureInfo.CurrentCulture = culture;
        }
        // These values must come out as 1.07 and 3.7 even though the start ran under the comma
        // culture.
        Assert.Equal(new[] { 1.07f, 3.7f }, new[] { Data.CargoTransferAmountMultiplier, Data.BotsMiningTime });
        Assert.Equal(new double[] { 0, 5, 1, 10, 25, 10000, 10000, 500, 1e16 }, new[] { Data.CurrentBalanceOfMoney, Data.SuperCashBalance, Data.PlanetNr, Data.CargoInitialPrice, Data.BotsInitialPrice, Data.PlanetMineralsMax, Data.MineralsLeftInPlanet, Data.PlanetManagerCost, Data.PrestigeCost });
        Assert.Equal(15, Data.Businesses.Count);
        // 1.07f is widened to double here, so it matches a float CostMultiplier widened the same
        // way.
        Assert.Equal(new double[] { 4, 1.07f, 1, 2, 1000 }, new[] { Data.Businesses[0].BaseCost, Data.Businesses[0].CostMultiplier, Data.Businesses[0].BaseProfit, Data.Businesses[0].TimerInSeconds, Data.Managers[0].Cost });
        Assert.Equal(6419592322744320, Data.Businesses[14].BaseCost);
        // The rows in ListPanel must carry Data.Businesses in the same order. Only the first row's
        // buy button may be clickable.
        BusinessHandler[] rows = Host.Find("ListPanel").GetComponentsInChildren<BusinessHandler>();
        Assert.Equal(Data.Businesses, rows.Select(r => r.BusinessInfo));
        Assert.Equal(Enumerable.Range(0, 15).Select(i => i == 0), rows.Select(r => r.GetComponent<BusinessUI>().BuyBusinessButton.interactable));
        Assert.Equal("4", Text(FactoryTests.Row(1) + "/PurchasePanel/Image/BuyBusinessButton/StoreCostText"));
        Assert.Equal("Locked", Text(FactoryTests.Row(2) + "/PurchasePanel/Image/BuyBusinessButton/StoreCostText"));
    }

    [Fact]
    public void SaveAndLoad_ProgressSurvivesARestart_OldBinaryFileMovesIntoPrefs()
    {
        Start();
        // key K, buying factory 1 and a 30 s wait, which covers one autosave. GameData in
        // PlayerPrefs already holds the purchase before any close.
        Run("key K", FactoryTests.Buy(1), "wait 30");
        // Saved every 30 s while playing.
        Assert.Equal(1, JsonConvert.DeserializeObject<GameDataModel>(PlayerPrefs.GetString("GameData")).Businesses[0].BusinessCount);
        Close();
        Start();
        Assert.Equal(1, Data.Businesses[0].BusinessCount);
        // 9996 is what key K leaves after factory 1's cost of 4.
        Assert.Equal(9996, Data.CurrentBalanceOfMoney);
        Assert.Equal("Lvl: 1", Text(FactoryTests.Row(1) + "/PurchasedPanel/StoreCountText"));

        // Loaded again on resume: what is bought afterwards is saved too.
        Run("pause", "resume", FactoryTests.Buy(2));
        // The pause and resume came before buying factory 2. This restart shows that the buy made
        // after resuming was saved too.
        Close();
        Start();
        Assert.Equal(1, Data.Businesses[1].BusinessCount);

        // An older version kept the game in a binary file and nothing in PlayerPrefs.
        Close();
        // The current save is read back with factory 2's count set to 7. It is written with
        // BinaryFormatter to userData/gameData.dat under the host folder.
        GameDataModel old = JsonConvert.DeserializeObject<GameDataModel>(PlayerPrefs.GetString("GameData"));
        old.Businesses[1].BusinessCount = 7;
        Directory.CreateDirectory(folder + "/userData");
        using (FileStream file = File.Create(folder + "/userData/gameData.dat"))
        {
            new BinaryFormatter().Serialize(file, old);
        }
        // GameData is removed from the host's PlayerPrefs.json, so the binary file is the only
        // save at the next start.
        JObject prefs = JObject.Parse(File.ReadAllText(folder + "/PlayerPrefs.json"));
        prefs.Remove("GameData");
        File.WriteAllText(folder + "/PlayerPrefs.json", prefs.ToString());
        // That start loads 7 from the file and writes it to PlayerPrefs as GameData.
        Start();
        Assert.Equal(7, Data.Businesses[1].BusinessCount);
        Assert.Equal(7, JsonConvert.DeserializeObject<GameDataModel>(PlayerPrefs.GetString("GameData")).Businesses[1].BusinessCount);
    }

    [Fact]
    public void OfflineEarnings_WelcomeBackShowsTheMoney_CollectAddsItOnce_AdDoublesIt()
    {
        Start();
        // With key K's money, the planet manager lets the one bot dig with no taps while the game
        // is away.
        Run("key K", "tap Planets UnlockManager");
        double money = Data.CurrentBalanceOfMoney;
        Away(600);
        Assert.True(Shown("GameUI/welcomeBackPanel"));
        // The sum is read before collecting. The range runs from 600/3.7 (about 162.2) to 603/3.7,
        // with up to three seconds more for the restart itself.
        double idle = GameUI.instance.GetIdleMoney();
        // One bot digs 1 mineral in 3.7 s, sold at 1.
        Assert.InRange(idle, 600 / 3.7, 603 / 3.7);
        Assert.Equal(MoneyFormat.Default(Math.Round(idle)), Text("GameUI/welcomeBackPanel/idleMoneyText"));
        Assert.Equal(money, Data.CurrentBalanceOfMoney);
        // Away again before the dialog is closed: it holds both sums.
        Run("pause");
        // The stamp is moved back while paused, and resume reloads it. A second 600 s is added to
        // the sum the open dialog already shows.
        JObject game = JObject.Parse(PlayerPrefs.GetString("GameData"));
        game["TimeStamp"] = DateTime.Now.AddSeconds(-600);
        PlayerPrefs.SetString("GameData", game.ToString());
        Run("resume");
        Assert.InRange(GameUI.instance.GetIdleMoney() - idle, 600 / 3.7, 603 / 3.7);
        idle = GameUI.instance.GetIdleMoney();
        // A double tap of collect pays the total only once.
        Run("tap GameUI/welcomeBackPanel/collectBtn", "tap GameUI/welcomeBackPanel/collectBtn");
        Assert.Equal(money + idle, Data.CurrentBalanceOfMoney, 6);
        Assert.False(Shown("GameUI/welcomeBackPanel"));

        money = Data.CurrentBalanceOfMoney;
        Away(600);
        idle = GameUI.instance.GetIdleMoney();
        // The ad button pays the sum twice over and closes the dialog.
        Run("tap GameUI/welcomeBackPanel/adBtn");
        Assert.Equal(money + 2 * idle, Data.CurrentBalanceOfMoney, 6);
        Assert.False(Shown("GameUI/welcomeBackPanel"));
        // The closed dialog's collect button pays nothing more.
        Run("tap GameUI/welcomeBackPanel/collectBtn");
        // After the dialog is closed, its collect button changes nothing.
        Assert.Equal(money + 2 * idle, Data.CurrentBalanceOfMoney, 6);
    }

    [Fact]
    public void Notifications_PauseSchedulesWhatApplies_ResumeCancelsThem()
    {
        Start();
        string[] kinds = { "BoosterFinished", "MissedYou", "Oops", "OutOfResources" };
        // The log count is taken before the pause, so only the scheduled lines from this pause are
        // read. For each kind, in order, the result tells whether a line holds ": " plus the
        // translated title plus " - ".
        Func<bool[]> pause = () =>
        {
            int from = output.Count;
            Run("pause");
            string[] lines = output.Skip(from).Where(l => l.StartsWith("[notifications] scheduled")).ToArray();
            return kinds.Select(k => lines.Any(l => l.Contains(": " + LocalizationManager.instace.TranslateDynamicText("Dynamic." + k) + " - "))).ToArray();
        };
        // Money for a planet manager, no booster.
        Run("key K");
        // With money and no booster, only MissedYou and Oops are scheduled. The resume then
        // cancels those 2.
        Assert.Equal(new[] { false, true, true, false }, pause());
        Run("resume");
        Assert.Equal("[notifications] cancelled all (2 scheduled)", output.Last(l => l.StartsWith("[notifications]")));
        // A 4 h booster and a planet manager.
        Run("tap Boosters DoubleMineralsPrice", "tap Planets UnlockManager");
        // The booster adds BoosterFinished and the manager adds OutOfResources, while Oops drops
        // out, so 3 are cancelled.
        Assert.Equal(new[] { true, true, false, true }, pause());
        Run("resume");
        Assert.Equal("[notifications] cancelled all (3 scheduled)", output.Last(l => l.StartsWith("[notifications]")));
    }

    /// <summary>Issue 12: the planet manager with no bots on the planet and none coming never runs
    /// out; the pause ends, with no out-of-resources notice.</summary>
    [Fact]
    public void Pause_WithThePlanetManagerAndNoBotsComing_EndsWithoutTheOutOfResourcesNotice()
    {
        Start();
        // key P, then the planet manager from its button.
        Run("key P", "tap GameUI/planetManagerBtn");
        // As on a new planet before the ship came.
        Data.BotsInPlanet = 0;
        // The pause runs on a worker with a 20 s limit, so a pause that never returns fails the
        // test instead of blocking it.
        bool ended = Task.Run(() => Run("pause")).Wait(TimeSpan.FromSeconds(20));
        // Turning notifications off first keeps the quit at the end of the test from stalling in
        // the same place.
        if (!ended)
        {
            // Else the quit at the test's end would hang the same way.
            Data.NotificationsEnabled = false;
        }
        Assert.True(ended, "the pause hangs");
        // MissedYou is still expected, so the pause did run its scheduling, just without
        // OutOfResources.
        Assert.DoesNotContain(output, l => l.Contains(LocalizationManager.instace.TranslateDynamicText("Dynamic.OutOfResources")));
        Assert.Contains(output, l => l.Contains(LocalizationManager.instace.TranslateDynamicText("Dynamic.MissedYou")));
    }

    [Theory]
    [InlineData(200, "5", true)]
    [InlineData(200, "5,5", false)]
    [InlineData(500, "5", false)]
    public void BalanceReader_SavesADownloadedSheetOnlyWhenItsShapeMatches(int status, string cost, bool used)
    {
        // Only business 1's cost field changes. 5 keeps the row's field count, while "5,5" adds a
        // comma and so an extra field.
        string sheet = Bundled.Replace("1,Business 1,4,", "1,Business 1," + cost + ",");
        // Binding port 0 makes the system pick a free port. The probe is stopped so that
        // HttpListener can take the same port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        using (var server = new HttpListener())
        {
            server.Prefixes.Add(url);
            server.Start();
            // Every request gets the chosen status and the sheet. GetContext throws once the
            // listener closes, and that ends the loop.
            Task.Run(() =>
            {
                byte[] body = Encoding.UTF8.GetBytes(sheet);
                while (server.IsListening)
                {
                    try
                    {
                        HttpListenerContext context = server.GetContext();
                        context.Response.StatusCode = status;
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                }
            });
            // The host starts inside the using block, so the server answers during start-up and
            // closes afterwards.
            host = new Host(folder) { Network = url };
            host.Start();
        }
        // The download is kept only with status 200 and an unchanged shape. Otherwise Config and
        // the first business cost come from the bundled sheet.
        Assert.Equal(used ? sheet : Bundled, PlayerPrefs.GetString("Config"));
        Assert.Equal(used ? 5 : 4, Data.Businesses[0].BaseCost);
    }

    [Fact]
    public void Load_AnUnreadableOldFileStartsANewGame_PrefsWinOverTheFile()
    {
        Directory.CreateDirectory(folder + "/userData");
        // Text that is not a binary save must not stop the start. A new game with 15 businesses
        // begins instead.
        File.WriteAllText(folder + "/userData/gameData.dat", "not a save");
        Start();
        Assert.Equal(15, Data.Businesses.Count);
        Run("key K", FactoryTests.Buy(1));
        Close();
        // The count comes back as 1 after the restart, so the save in PlayerPrefs is read ahead of
        // the unreadable file.
        Start();
        Assert.Equal(1, Data.Businesses[0].BusinessCount);
    }

    [Fact]
    public void OfflineEarnings_FactoryManagersMakeBots_CargoManagerCarriesThem_PlanetManagerUnderAMinutePaysAtOnce()
    {
        Start();
        // key P, factories 1 and 2, and a manager on factory 1 only.
        Run("key P", FactoryTests.Buy(1), FactoryTests.Buy(2), "tap " + FactoryTests.Row(1) + "/PurchasedPanel/UnlockManager UnlockManager");
        double made = Data.Businesses[0].BotsProduced;
        // In 100 s, factory 1 at one bot per 2 s makes about 50, up to 52 with the restart's own
        // seconds. With no cargo manager, the planet keeps its single bot.
        Away(100);
        // Factory 1 makes a bot every 2 s; factory 2 has no manager; no ship or planet work.
        Assert.InRange(Data.Businesses[0].BotsProduced - made, 50, 52);
        Assert.Equal(0, Data.Businesses[1].BotsProduced);
        Assert.Equal(1, Data.BotsInPlanet);

        Run("tap Cargo UnlockCargoManager");
        // The total of bots made plus bots on the planet is taken before the trip.
        double bots = Data.Businesses.Sum(b => b.BotsProduced) + Data.BotsInPlanet;
        int active = Data.ActiveBots;
        // The ship moves 5 bots per 13.04 s round trip, about 38 in 100 s.
        Away(100);
        // The ship carries 5 bots a round trip of 13.04 s.
        Assert.InRange(Data.BotsInPlanet - 1, 100 * 5 / 13.04, 102 * 5 / 13.04);
        // The total still grows only by factory 1's 50 to 52, so the ship moves bots and makes
        // none.
        Assert.InRange(Data.Businesses.Sum(b => b.BotsProduced) + Data.BotsInPlanet - bots, 50, 52);
        Assert.True(Data.ActiveBots > active);

        Run("tap Planets UnlockManager");
        double money = Data.CurrentBalanceOfMoney;
        // 30 s with the planet manager pays straight into the balance, and no welcome-back dialog
        // opens.
        Away(30);
        Assert.True(Data.CurrentBalanceOfMoney > money);
        Assert.False(Shown("GameUI/welcomeBackPanel"));

        // The planet runs out while away and a skip takes the bots on: each second counts once.
        Data.MineralsLeftInPlanet = 1;
        Data.SkipPlanets = 1;
        Data.DoubleCargoSpeed = 2;
        Data.DoubleCargoSpeedTimer = 1000;
        // With one mineral left and one skip, the planet empties while away and the skip moves
        // play to planet 2. The cargo speed timer still loses only about 100 of its 1000 s.
        Away(100);
        Assert.Equal(2, Data.PlanetNr);
        Assert.Equal(0, Data.SkipPlanets);
        Assert.InRange(Data.DoubleCargoSpeedTimer, 898, 900.1);
    }

    [Theory]
    [InlineData(false, false)]
    [InlineData(true, false)]
    [InlineData(true, true)]
    public void OfflineBoosterTimers_RunDownAndExpire_WithOrWithoutManagers(bool managers, bool emptyPlanet)
    {
        Start();
        if (managers)
        {
            // key P and both managers, so that bots keep working while the game is away.
            Run("key P", "tap Planets UnlockManager", "tap Cargo UnlockCargoManager");
        }
        if (emptyPlanet)
        {
            Data.MineralsLeftInPlanet = 0;
        }
        // Two chips are set up: x2 for 1000 s and x4 for 50 s. TotalBoost 6 is their sum.
        Data.x2Chip = new ChipsModel { xWhat = 2, time = 1000, boosted = true };
        Data.x4Chip = new ChipsModel { xWhat = 4, time = 50, boosted = true };
        Data.TotalBoost = 6;
        Data.DoubleMineralsPrice = 2;
        Data.DoubleMineralsPriceTimer = 1000;
        Data.DoubleCargoSpeed = 2;
        Data.DoubleCargoSpeedTimer = 1000;
        Data.DoubleFabrics = 2;
        Data.DoubleFabricsTimer = 1000;
        // 100 s away runs past the x4 chip's 50 s, so it ends at 0 and unboosted, and TotalBoost
        // falls to 2.
        Away(100);
        Assert.True(Data.x2Chip.boosted);
        Assert.False(Data.x4Chip.boosted);
        Assert.Equal(0, Data.x4Chip.time);
        Assert.Equal(2, Data.TotalBoost);
        // Each 1000 s timer must end near 900, with up to two seconds more for the restart, with
        // or without managers and an empty planet.
        foreach (float left in new[] { Data.x2Chip.time, Data.DoubleMineralsPriceTimer, Data.DoubleCargoSpeedTimer, Data.DoubleFabricsTimer })
        {
            Assert.InRange(left, 898, 900.1);
        }
    }
}
