/*
 * Keeps the game state alive across app launches, pauses and long absences, and catches the player
 * up on progress made while away. Awake sets up a save every 30 seconds. Pausing saves to
 * PlayerPrefs and schedules local notifications from a forecast of boosters and planet depletion.
 * Resuming or launching runs Load, which reads the JSON save, a binary save file or config-built
 * defaults, runs down booster timers, simulates offline production second by second in
 * OfflineMoney, builds or rebinds the business rows and hands the data to GameHandler. The shared
 * GameData object, the money accumulator and the planet-skip flag tie these steps together, so
 * Load must finish before Save reads the handler's data back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using Assets.SimpleAndroidNotifications;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class PersistData : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the last instance that woke, and used by OnEnable and OnDisable to reach
    /// Save and Load.
    /// </summary>
    public static PersistData instance = null;
    public delegate void LoadDataComplete();

    /// <summary>
    /// Raised once at the very end of Load, after businesses are built and GameHandler holds the
    /// new data, so subscribers see finished state.
    /// </summary>
    public static event LoadDataComplete OnloadDataComplete;

    /// <summary>
    /// Folder of the binary save file; Awake sets it to the persistent data path plus "/userData".
    /// </summary>
    private string GameFilePath;
    [SerializeField]
    private string GameFileName = "";

    /// <summary>
    /// PlayerPrefs key under which the whole GameDataModel is stored as JSON.
    /// </summary>
    private string gameProgress = "GameData";

    /// <summary>
    /// Offline earnings gathered by OfflineMoney across its recursive calls for skipped planets,
    /// paid out once at the end. It is zeroed on pause and on each reload.
    /// </summary>
    private double money;

    /// <summary>
    /// Average bots per second made while away, set by GetBots on the first OfflineMoney call and
    /// kept for the recursive calls that follow a planet skip.
    /// </summary>
    private double fabricsOneSec;

    /// <summary>
    /// True only while OfflineMoney runs again for the next planet after a skip, so it neither
    /// recounts bots nor adds cargo trips a second time.
    /// </summary>
    private bool planetWasSkippedByBooster;
    /// <summary>
    /// Ensures each pause-resume pair runs OnDisable and OnEnable exactly once, however many focus
    /// or pause events arrive.
    /// </summary>
    private bool gamePaused;

    public GameDataModel GameData;

    public GameObject BusinessPrefab;
    public GameObject BusinessPanel;

    public GameObject ManagerPanel;
    public GameObject ManagerPrefab;

    public GameObject UpgradePanel;
    public GameObject UpgradePrefab;

    private GameObject newBusiness;

    public bool debug = false;
    public static bool comeBackFromAds;

    /// <summary>
    /// Screen sleep is turned off, the binary file folder is set and an autosave is started that
    /// first runs after 30 seconds and then every 30 seconds.
    /// </summary>
    void Awake()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Debug.Log(Application.persistentDataPath);
        GameFilePath = Application.persistentDataPath + "/userData";
        instance = this;
        InvokeRepeating("Save", 30f, 30f);
    }

    /// <summary>
    /// On return to focus after a recorded pause, the resume path in OnEnable is run by hand: it
    /// reloads and recomputes offline progress, then cancels pending notifications.
    /// </summary>
    void OnApplicationFocus(bool focusStatus)
    {
        if (gamePaused && focusStatus)
        {
            gamePaused = false;
            OnEnable();
        }
    }

    /// <summary>
    /// Going to the background runs OnDisable by hand, so the game is saved and notifications are
    /// scheduled even though the component stays enabled.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (!gamePaused && pauseStatus)
        {
            gamePaused = true;
            OnDisable();
        }
    }

    /// <summary>
    /// Saves first so the notification maths and the next Load start from the same data.
    /// Notifications are scheduled only if the player allows them: one for the longest booster
    /// timer, one after 48 hours, one if the planet manager is affordable, and one forecasting when
    /// planets run out.
    /// </summary>
    void OnDisable()
    {
        instance.Save();
        money = 0;

        if (GameData.NotificationsEnabled == true)
        {
            //To know max time to send notification from boosters and show them
            var times = new[]
            {
                GameData.x2Chip.time,
                GameData.x4Chip.time,
                GameData.x10Chip.time,
                GameData.x50Chip.time,
				//boosters that are used once
				GameData.DoubleCargoSpeedTimer,
                GameData.DoubleMineralsPriceTimer,
                GameData.DoubleFabricsTimer
            };
            // The booster notification fires when the longest timer, in seconds, ends; timers of a
            // minute or less get none.
            var max = times.Max();
            if (max > 60)
            {
                var timeToSend = TimeSpan.FromSeconds(max);
                NotificationManager.SendWithAppIcon(timeToSend, LocalizationManager.instace.TranslateDynamicText("Dynamic.BoosterFinished"), LocalizationManager.instace.TranslateDynamicText("Dynamic.FinishedStartAgain"), new Color(0, 0.6f, 1), Assets.SimpleAndroidNotifications.Enums.NotificationIcon.Message);
            }

            //Send notification after 48 hours
            NotificationManager.SendWithAppIcon(TimeSpan.FromSeconds(172800), LocalizationManager.instace.TranslateDynamicText("Dynamic.MissedYou"), LocalizationManager.instace.TranslateDynamicText("Dynamic.48Hours"), new Color(0, 0.6f, 1), Assets.SimpleAndroidNotifications.Enums.NotificationIcon.Message);

            //Send notification if the player can afford planet manager
            if (!GameData.PlanetManager && GameData.PlanetManagerCost < GameData.CurrentBalanceOfMoney)
            {
                NotificationManager.SendWithAppIcon(TimeSpan.FromSeconds(300), LocalizationManager.instace.TranslateDynamicText("Dynamic.Oops"), LocalizationManager.instace.TranslateDynamicText("Dynamic.AssignManager"), new Color(0, 0.6f, 1), Assets.SimpleAndroidNotifications.Enums.NotificationIcon.Message);
            }

        //Notification that in one planet there will be not as much minerals as before
            if (GameData.PlanetManager)
            {
                // The forecast copies every value it changes into locals, so GameData itself is
                // left as it was saved.
                var mineralsInPlanet = GameData.MineralsLeftInPlanet;
                //volume of 1 bot
                var botVolume = GameData.BotsLoadCap * GameData.PrestigePoints / GameData.BotsMiningTime;

                var cargoRoundTripTime = 0d;
                double managedBusinessesProduction = 0;
                double timeToSend = 0;
                double totalMaxProductionPerOneSc = 0;
                double oneCycleProduction;
                double BusinessesWithBotsLessThanCargoLoadAmount = 0;
                foreach (var business in GameData.Businesses)
                {
                    if (business.ManagerUnlocked)
                    {
                        // Bots per second from every business with a manager, before any fabric
                        // doubling.
                        managedBusinessesProduction += business.BaseProfit * business.TotalBundles / business.TimerInSeconds;
                    }
                    if (business.BusinessCount > 0)
                    {
                        if (business.BotsProduced < GameData.CargoTransferAmount)
                        {
                            BusinessesWithBotsLessThanCargoLoadAmount++;
                        }
                    }
                }

                //every business top~4.3s, transfer~2.6s, balon up/down~3.6s, platform~2.1s, total~8.25s
                //with boosters :4% boost for each business
                cargoRoundTripTime =
                    GameData.CargoTransferAmount / GameData.CargoLoadSpeed * 2 + 4.305f / GameData.CargoSpeed * (BusinessesWithBotsLessThanCargoLoadAmount - 1) + 2.625f / GameData.CargoSpeed + 3.6000001f / GameData.CargoSpeed + 2.1f / GameData.CargoSpeed + 8.25f / GameData.CargoSpeed + (1.5f * (0.8f * (BusinessesWithBotsLessThanCargoLoadAmount - 1))) / GameData.CargoSpeed;
                // Bots the cargo can carry per second. Example: one short business, transfer 10,
                // load speed 5, speed 1 gives 4 + 2.625 + 3.6 + 2.1 + 8.25 = 20.575 s a trip, so
                // about 0.49 per second.
                totalMaxProductionPerOneSc = GameData.CargoTransferAmount/cargoRoundTripTime;

                // The doubling factors start at their stored values and, after the first step,
                // become 2 or 1 as their copied timers run down one second per step.
                var doubleFabricsCalc = GameData.DoubleFabrics;
                var doubleFabricsTimerCalc = GameData.DoubleFabricsTimer;

                var doubleCargoSpeedCalc = GameData.DoubleCargoSpeed;
                var doubleCargoSpeedTimerCalc = GameData.DoubleCargoSpeedTimer;

                var BotsInPlanetCalc = GameData.BotsInPlanet;

                var CycleNumber = 0d;

                var skipsLeft = GameData.SkipPlanets;
                var planetMineralsMaxCalc = GameData.PlanetMineralsMax;

                // Each step stands for one second. Bots on the planet mine first, then the new
                // bots arrive, so this second's output only counts from the next one. Example: 100
                // minerals, 10 bots, no new bots: minerals fall 90, 80 … 10, then 10 − 10 is not
                // above 0, so the loop stops after 9 steps.
                while (mineralsInPlanet > 0)
                {
                    if (mineralsInPlanet - (botVolume * BotsInPlanetCalc) > 0)
                    {
                        // New bots are capped by whichever is slower, the fabrics or the cargo,
                        // each with its own doubling applied.
                        if (managedBusinessesProduction * doubleFabricsCalc > totalMaxProductionPerOneSc * doubleCargoSpeedCalc)
                        {
                            oneCycleProduction = totalMaxProductionPerOneSc * doubleCargoSpeedCalc;
                        }
                        else
                        {
                            oneCycleProduction = managedBusinessesProduction * doubleFabricsCalc;
                        }

                        // No bots on the planet and none coming: the planet never runs out.
                        if (botVolume * (BotsInPlanetCalc + oneCycleProduction) <= 0) break;

                        mineralsInPlanet -= botVolume * BotsInPlanetCalc;
                        BotsInPlanetCalc += oneCycleProduction;
                        CycleNumber++;

                        doubleFabricsTimerCalc--;
                        doubleCargoSpeedTimerCalc--;
                        if (doubleFabricsTimerCalc > 0)
                        {
                            doubleFabricsCalc = 2;
                        }
                        else
                        {
                            doubleFabricsCalc = 1;
                        }
                        if (doubleCargoSpeedTimerCalc > 0)
                        {
                            doubleCargoSpeedCalc = 2;
                        }
                        else
                        {
                            doubleCargoSpeedCalc = 1;
                        }
                    }
                    else
                    {
                        // The planet is treated as spent; with a skip left, the forecast carries
                        // on over the next planet, whose size grows by the same multiplier
                        // OfflineMoney uses.
                        mineralsInPlanet = 0;
                        if (skipsLeft > 0)
                        {
                            skipsLeft--;
                            planetMineralsMaxCalc = planetMineralsMaxCalc * GameData.PlanetMineralsMaxMultiplier;
                            mineralsInPlanet = planetMineralsMaxCalc;
                        }
                    }
                }


                Debug.Log("TIME : " + CycleNumber);
                // CycleNumber is the forecast count of seconds until no minerals remain, so the
                // out-of-resources notice is scheduled that far ahead, and only when more than 10
                // seconds away.
                if (CycleNumber > 10)
                {
                    NotificationManager.SendWithAppIcon(TimeSpan.FromSeconds(CycleNumber), LocalizationManager.instace.TranslateDynamicText("Dynamic.OutOfResources"), LocalizationManager.instace.TranslateDynamicText("Dynamic.SwitchPlanet"), new Color(0, 0.6f, 1), Assets.SimpleAndroidNotifications.Enums.NotificationIcon.Message);
                }
            }
        }
    }

    void OnEnable()
    {
        // While comeBackFromAds is set, the reload is skipped and the data in memory is kept; the
        // flag is then cleared so the next resume reloads.
        if (!comeBackFromAds)
        {
            instance.Load();
            money = 0;
        }

        comeBackFromAds = false;
        // Pending notifications are cancelled once the player is back.
        NotificationManager.CancelAll();

    }

    /// <summary>
    /// Reads the current data from GameHandler and writes it as JSON under the GameData key, then
    /// flushes PlayerPrefs to disk.
    /// </summary>
    public void Save()
    {
        CollectDataToSave();
        PlayerPrefs.SetString(gameProgress,JsonConvert.SerializeObject(GameData));
        PlayerPrefs.Save();
        Debug.Log("PROGRESS SAVED ");
    }

    void CollectDataToSave()
    {
        // This stamp is what the next Load subtracts from the clock to find how long the player
        // was away.
        GameData.TimeStamp = DateTime.Now;
        GameData = GameHandler.instance.GameDataInHandler;

    }

    /// <summary>
    /// Picks one source, in order: the binary file only when no JSON save exists yet, then the JSON
    /// save, then defaults built from config. It then fills zero fields, rebuilds the chip boost,
    /// runs down booster timers for the time away, pays offline earnings, builds the UI and hands
    /// the data to GameHandler.
    /// </summary>
    public void Load()
    {
        GameData = new GameDataModel();
        if (File.Exists(GameFilePath + "/" + GameFileName )&& !PlayerPrefs.HasKey(gameProgress))
        {
            GameDataModel data;
            try
            {
                var bf = new BinaryFormatter();
                using (var file = File.Open(GameFilePath + "/" + GameFileName, FileMode.Open))
                {
                    // Any read or cast failure is logged and treated like a missing file, so
                    // defaults are used.
                    data = (GameDataModel) bf.Deserialize(file);
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
                data = null;
            }
            if (data == null)
            {
                CreateDefaultGameData();
            }
            else
            {
                GameData = data;

                //SAVING FROM BIN TO PREFS
                PlayerPrefs.SetString(gameProgress,JsonConvert.SerializeObject(GameData));
                // Builds a fresh default model only to store it under DefaultData; GameData keeps
                // the data from the file.
                CreateDefaultData();
                PlayerPrefs.Save();

                Debug.Log("ADD TO PREFS FROM FILE");
            }

        }
        else if (PlayerPrefs.HasKey(gameProgress))
        {
            Debug.Log("READ FROM PREFS");
            GameData = JsonConvert.DeserializeObject<GameDataModel>(PlayerPrefs.GetString(gameProgress));
        }
        else
        {
            Debug.Log("DEFAULT DATA");
            CreateDefaultGameData();
        }
        // Older or partial saves can hold zeros or empty values here. They are given working
        // defaults before any maths divides or multiplies by them.
        if (string.IsNullOrEmpty(GameData.Language))
        {
            GameData.Language = "English";
        }

        if (GameData.PrestigeLevel == 0)
            GameData.PrestigeLevel = 1;

        if (GameData.PrestigePoints == 0)
            GameData.PrestigePoints = 1;

        if (GameData.MaxPlanetReached == 0)
            GameData.MaxPlanetReached = GameData.PlanetNr;
        if (GameData.OfflineX2Booster == 0)
            GameData.OfflineX2Booster = 1;

        // CALCULATE TOTAL BOOST


        var chipsBoost = 0;

        if (GameData.x50Chip.boosted)
            chipsBoost += 50;

        if (GameData.x10Chip.boosted)
            chipsBoost += 10;

        if (GameData.x4Chip.boosted)
            chipsBoost += 4;

        if (GameData.x2Chip.boosted)
            chipsBoost += 2;

        // Sets TotalBoost to exactly the sum of the active chips, whatever it held before.
        // Example: x10 and x2 active gives 12. This must come before CheckTimersOfBoosters, whose
        // subtractions start from this sum.
        GameData.TotalBoost -= GameData.TotalBoost - chipsBoost;

        // Seconds since the last save, capped at 2592000, which is 30 days.
        var idleTime = (DateTime.Now - GameData.TimeStamp).TotalSeconds;

        if (idleTime > 2592000)
        {
            idleTime = 2592000;
        }

        // With a manager the boosters run down in OfflineMoney, which does nothing on an empty planet.
        if (!GameData.PlanetManager || GameData.MineralsLeftInPlanet <= 0)
            CheckTimersOfBoosters((float)idleTime);

        // The cargo speed timer is cut at once only when no cargo manager will run it down second
        // by second in OfflineMoney, or when the planet is empty.
        if (!GameData.CargoManager || GameData.MineralsLeftInPlanet <= 0)
            CheckTimeOfCargoBooster((float)idleTime);

        // Offline catch-up runs only after at least 10 seconds away; OfflineMoney is given the
        // same figure twice, the second kept whole for the welcome-back check.
        if (idleTime >= 10)
        {
            OfflineMoney(idleTime,idleTime);
        }

        LoadBusinesses();
        UpdateGameData();
        if(OnloadDataComplete != null)
            OnloadDataComplete();
    }

    /// <summary>
    /// Cuts the timer by the time away, stopping at 0 instead of going negative.
    /// </summary>
    private void CheckTimeOfCargoBooster(float diffInSeconds)
    {
        if (diffInSeconds > GameData.DoubleCargoSpeedTimer)
            GameData.DoubleCargoSpeedTimer = 0;
        else
            GameData.DoubleCargoSpeedTimer -= diffInSeconds;
    }

    /// <summary>
    /// Runs each chip timer down by the time away; a chip whose time runs out is switched off and
    /// its factor removed from TotalBoost. Example: x4 with 100 s left and 300 s away goes to 0 and
    /// TotalBoost drops by 4. The minerals price timer is cut the same way.
    /// </summary>
    private void CheckTimersOfBoosters(float diffInSeconds)
    {
        //x50

        if (diffInSeconds > GameData.x50Chip.time)
        {
            GameData.x50Chip.time = 0;

            if (GameData.x50Chip.boosted)
            {
                GameData.x50Chip.boosted = false;
                GameData.TotalBoost -= 50;
            }
        }
        else
            GameData.x50Chip.time -= diffInSeconds;

        //x10
        if (diffInSeconds > GameData.x10Chip.time)
        {
            GameData.x10Chip.time = 0;

            if (GameData.x10Chip.boosted)
            {
                GameData.x10Chip.boosted = false;
                GameData.TotalBoost -= 10;
            }
        }
        else
            GameData.x10Chip.time -= diffInSeconds;

        //x4
        if (diffInSeconds > GameData.x4Chip.time)
        {
            GameData.x4Chip.time = 0;

            if (GameData.x4Chip.boosted)
            {
                GameData.x4Chip.boosted = false;
                GameData.TotalBoost -= 4;
            }
        }
        else
            GameData.x4Chip.time -= diffInSeconds;

        //x2
        if (diffInSeconds > GameData.x2Chip.time)
        {
            GameData.x2Chip.time = 0;

            if (GameData.x2Chip.boosted)
            {
                GameData.x2Chip.boosted = false;
                GameData.TotalBoost -= 2;
            }
        }
        else
            GameData.x2Chip.time -= diffInSeconds;

        if (diffInSeconds > GameData.DoubleMineralsPriceTimer)
            GameData.DoubleMineralsPriceTimer = 0;
        else
            GameData.DoubleMineralsPriceTimer -= diffInSeconds;

    }

    /// <summary>
    /// Simulates the time away one second per step. idleTime shrinks on each recursive call for a
    /// skipped planet, while idleTimeNotModded stays the full absence. Earnings build up in money
    /// and are paid out once, when no further skip happens.
    /// </summary>
    void OfflineMoney(double idleTime, double idleTimeNotModded)
    {
        if (!planetWasSkippedByBooster)
        {
            // calculate bots produced in offline time;
            fabricsOneSec = GetBots(idleTime) / idleTime;
        }


        //IF NO MINERALSNLEFT FOR THIS PLANET THAT RETURN
        if (GameData.MineralsLeftInPlanet <= 0)
            return;

        var cargoRoundTripTime = 0d;
        double totalMaxProductionPerOneSc = 0;
        double oneCycleProduction = 0;
        double totalBotsProducedBefore = 0;
        double j = 0;
        double minedSeconds = 0;

        // Without either manager nothing is simulated and no earnings are paid.
        if (GameData.CargoManager || GameData.PlanetManager)
        {
            //counting how many businesses have less bots than cargol limit
            var BusinessesWithBotsLessThanCargoLoadAmount = 0;
            foreach (var business in GameData.Businesses)
            {
                // totalBotsProducedBefore is only summed here; nothing below reads it.
                totalBotsProducedBefore +=  business.BotsProduced;

                if (business.BusinessCount > 0)
                {
                    if (business.BotsProduced < GameData.CargoTransferAmount)
                    {
                        BusinessesWithBotsLessThanCargoLoadAmount++;
                    }
                }
            }

            // If any business already holds more bots than a cargo load, one more business is
            // counted into the trip, so the loop has one more stop.
            if (BusinessesWithBotsLessThanCargoLoadAmount < GameData.Businesses.Count)//adding less beacuse if there are some businesses that have bots more than loadlimt then
            {
                BusinessesWithBotsLessThanCargoLoadAmount++;
            }
            //every business top~4.305s, transfer~2.625s, balon up/down~3.6s, platform~2.1s, total~8.25s
            //with boosters :4% boost for each business
            cargoRoundTripTime = GameData.CargoTransferAmount / GameData.CargoLoadSpeed * 2 + 4.305f / GameData.CargoSpeed * (BusinessesWithBotsLessThanCargoLoadAmount - 1) + 2.625f / GameData.CargoSpeed + 3.6000001f / GameData.CargoSpeed + 2.1f / GameData.CargoSpeed + 8.25f / GameData.CargoSpeed + 1.5f * (0.8f * (BusinessesWithBotsLessThanCargoLoadAmount - 1)) / GameData.CargoSpeed;

            //If cargo manager let uses all bots made in fabric and bots made by them, once for the whole idle time
            if (GameData.CargoManager && !planetWasSkippedByBooster)
            {
                // Adds one active bot for each whole cargo trip that fits in the time away, with
                // trips shortened while cargo speed is doubled.
                GameData.ActiveBots += (int)(idleTime / (cargoRoundTripTime / GameData.DoubleCargoSpeed));
            }


            //volume of 1 bot
            var botVolume = GameData.BotsLoadCap * GameData.PrestigePoints /GameData.BotsMiningTime;

            for (; j < idleTime; j++)
            {
                if (GameData.CargoManager)
                {
                    //if transfer amount is bigger than one sec fabric max usage than assign less
                    totalMaxProductionPerOneSc = GameData.CargoTransferAmount / (cargoRoundTripTime / GameData.DoubleCargoSpeed);
                }

                if (totalMaxProductionPerOneSc > fabricsOneSec)
                {
                    oneCycleProduction = fabricsOneSec;
                }
                else
                {
                    oneCycleProduction = totalMaxProductionPerOneSc;
                }

                // With a planet manager, each second pays GetMoney for the bots already on the
                // planet and takes their volume from the minerals, using the same one-second step
                // as the forecast in OnDisable.
                if (GameData.PlanetManager)
                {
                    //some minerals left
                    if (GameData.MineralsLeftInPlanet - (botVolume * GameData.BotsInPlanet) > 0)
                    {
                        money += GetMoney();
                        GameData.MineralsLeftInPlanet -= botVolume * GameData.BotsInPlanet;
                        if (GameData.CargoManager)
                        {
                            GameData.BotsInPlanet += oneCycleProduction;
                            double remainingOfDecrease = oneCycleProduction;
                            // New planet bots are taken from the businesses' stock, last business
                            // first. Example: 5 moved, stock [3, 4]: the last drops to 0 leaving
                            // 1, the first drops to 2, giving [2, 0].
                            for (int i = GameData.Businesses.Count - 1; i >= 0; i--)
                            {
                                if (remainingOfDecrease >= GameData.Businesses[i].BotsProduced)
                                {
                                    remainingOfDecrease =  remainingOfDecrease - GameData.Businesses[i].BotsProduced;
                                    GameData.Businesses[i].BotsProduced = 0;
                                }
                                else
                                {
                                    GameData.Businesses[i].BotsProduced -= remainingOfDecrease;
                                    remainingOfDecrease = 0;
                                }
                                //if all removed then break
                                if(remainingOfDecrease == 0)
                                    break;
                            }
                        }

                        minedSeconds++;
                    }
                    else
                    {
                        GameData.MineralsLeftInPlanet = 0;
                        //the seconds left are played on the next planet when a skip takes the bots there
                        if (GameData.SkipPlanets > 0)
                            break;
                    }
                }
                else if (GameData.MineralsLeftInPlanet > 0)
                {
                    // Without a planet manager nothing is mined or paid, but the cargo manager
                    // still moves bots onto the planet.
                    if (GameData.CargoManager)
                    {
                        GameData.BotsInPlanet += oneCycleProduction;
                        double Remainingdecrease = oneCycleProduction;
                        for (int i = GameData.Businesses.Count - 1; i >= 0; i--)
                        {
                            if (Remainingdecrease >= GameData.Businesses[i].BotsProduced)
                            {
                                Remainingdecrease = Remainingdecrease - GameData.Businesses[i].BotsProduced;
                                GameData.Businesses[i].BotsProduced = 0;
                            }
                            else
                            {
                                GameData.Businesses[i].BotsProduced -= Remainingdecrease;
                                Remainingdecrease = 0;
                            }
                            //if all removed then break
                            if (Remainingdecrease == 0)
                                break;
                        }
                    }

                }
                // Each timer here runs down one second per step, but only under the manager whose
                // work it speeds up. Load skips its lump cut for these, unless the planet was
                // already empty.
                if (GameData.CargoManager)
                {
                    if (GameData.DoubleCargoSpeed == 2)
                    {
                        GameData.DoubleCargoSpeedTimer -= 1;
                        if (GameData.DoubleCargoSpeedTimer <= 0)
                        {
                            GameData.DoubleCargoSpeed = 1;
                        }
                    }
                }

                if (GameData.PlanetManager)
                {
                    if (GameData.DoubleMineralsPrice == 2)
                    {
                        GameData.DoubleMineralsPriceTimer -= 1;
                        if (GameData.DoubleMineralsPriceTimer <= 0)
                        {
                            GameData.DoubleMineralsPrice = 1;
                        }
                    }

                    // Chip timers only run down while TotalBoost is above 0; a chip that hits 0 is
                    // switched off and its factor removed from TotalBoost.
                    if (GameData.TotalBoost > 0)
                    {
                        if (GameData.x2Chip.time > 0)
                        {
                            GameData.x2Chip.time -= 1;
                            if (GameData.x2Chip.time <= 0)
                            {
                                GameData.x2Chip.boosted = false;
                                GameData.TotalBoost -= 2;
                            }
                        }
                        if (GameData.x4Chip.time > 0)
                        {
                            GameData.x4Chip.time -= 1;
                            if (GameData.x4Chip.time <= 0)
                            {
                                GameData.x4Chip.boosted = false;
                                GameData.TotalBoost -= 4;
                            }
                        }
                        if (GameData.x10Chip.time > 0)
                        {
                            GameData.x10Chip.time -= 1;
                            if (GameData.x10Chip.time <= 0)
                            {
                                GameData.x10Chip.boosted = false;
                                GameData.TotalBoost -= 10;
                            }
                        }
                        if (GameData.x50Chip.time > 0)
                        {
                            GameData.x50Chip.time -= 1;
                            if (GameData.x50Chip.time <= 0)
                            {
                                GameData.x50Chip.boosted = false;
                                GameData.TotalBoost -= 50;
                            }
                        }
                    }
                }
            }
        }
        else
        {
            Debug.Log("No managers");
            return;
        }



        //if planet is done then change to next planet if available
        if (GameData.MineralsLeftInPlanet <= 0)
        {
            //if there is skips available and planet manager is activated (if planet manager is 0 player do not want boosters to be used)
            if (GameData.SkipPlanets > 0 && GameData.PlanetManager)
            {
                GameData.BotsInPlanet = 0;
                GameData.PlanetMineralsMax = GameData.PlanetMineralsMax * GameData.PlanetMineralsMaxMultiplier;
                GameData.PlanetNr++;
                if (GameData.PlanetNr > GameData.MaxPlanetReached)
                    GameData.MaxPlanetReached = GameData.PlanetNr;
                GameData.MineralsLeftInPlanet = GameData.PlanetMineralsMax;
                if (GameData.CurrentPlanetPictureId + 1 >4)
                {
                    GameData.CurrentPlanetPictureId = 0;
                }
                else {
                    GameData.CurrentPlanetPictureId++;
                }

                // The remaining seconds go to the next planet. Example: 1000 s away with 400 mined
                // gives 600 more.
                var secondsLeft = idleTime;
                secondsLeft -= minedSeconds;
                GameData.SkipPlanets -= 1;
                planetWasSkippedByBooster = true;
                OfflineMoney(secondsLeft,idleTimeNotModded);
            }
            else
            {
                if (GameData.PlanetManager)
                {
                    planetWasSkippedByBooster = false;
                    // Absences of a minute or more pass the earnings to GameUI.WelcomeBack;
                    // shorter ones add them straight to the balance.
                    if (idleTimeNotModded >= 60)
                    {
                        GameUI.instance.WelcomeBack(idleTimeNotModded, money);
                    }
                    else
                    {
                        GameData.CurrentBalanceOfMoney += money;
                    }

                }
            }
        }
        else //if not done then take how much to earn
        {
            planetWasSkippedByBooster = false;
            if (GameData.PlanetManager)
            {
                if (idleTimeNotModded >= 60)
                {
                    GameUI.instance.WelcomeBack(idleTimeNotModded, money);
                }
                else
                {
                    GameData.CurrentBalanceOfMoney += money;
                }
            }

        }
    }

    /// <summary>
    /// Runs one step for each whole second, plus one for any fraction: 10.5 gives 11. Each managed
    /// business adds BaseProfit × TotalBundles × doubling ÷ TimerInSeconds. Example: profit 2,
    /// bundles 3, timer 6 gives 1 a second, or 2 while doubled. The fabric timer runs down one
    /// second per step.
    /// </summary>
    private double GetBots(double idleTime)
    {
        double botsCreated = 0;
        for (double i = 0; idleTime > i; i++)
        {
            foreach (var business in GameData.Businesses)
            {
                if (business.ManagerUnlocked)
                {
                    var productionPerSc =
                        (business.BaseProfit * business.TotalBundles * GameData.DoubleFabrics / business.TimerInSeconds);
                    business.BotsProduced += productionPerSc;
                    botsCreated += productionPerSc;
                }
            }

            if (GameData.DoubleFabrics == 2)
            {
                GameData.DoubleFabricsTimer -= 1;
                if (GameData.DoubleFabricsTimer <= 0)
                {
                    GameData.DoubleFabrics = 1;
                }
            }
        }

        return botsCreated;
    }


    /// <summary>
    /// Earnings for one second of mining: bots' volume × minerals price × offline and price
    /// doublers, times TotalBoost only when a chip boost is active. Example: volume 5, price 1,
    /// boost 12, offline 1, price doubler 2 gives 120.
    /// </summary>
    public double GetMoney()
    {
        //volume of the bots on the planet
        var botsVolume = GameData.BotsLoadCap * GameData.PrestigePoints / GameData.BotsMiningTime * GameData.BotsInPlanet;
        if (GameData.TotalBoost > 0)
        {
            return botsVolume * GameData.PlanetMineralsPrice * GameData.TotalBoost * GameData.OfflineX2Booster * GameData.DoubleMineralsPrice;
        }
        return botsVolume * GameData.PlanetMineralsPrice * GameData.OfflineX2Booster * GameData.DoubleMineralsPrice;
    }

    private void LoadBusinesses()
    {

        bool firstStoreLock = false;

        // Rows already under the object tagged ListPanel mean the UI was built before, so they are
        // rebound by list position instead of built again; this needs as many businesses as rows.
        var rows = GameObject.FindGameObjectWithTag("ListPanel").GetComponentsInChildren<BusinessHandler>();
        if (rows.Length != 0)
        {
            // The rows built before a resume take the data just loaded, which is what is saved.
            for (var i = 0; i < rows.Length; i++)
                rows[i].BusinessInfo = GameData.Businesses[i];
            return;
        }

        foreach (var data in GameData.Businesses)
        {
            newBusiness = Instantiate(BusinessPrefab);
            newBusiness.name = "BusinessPrefab";
            var newbusinessHandler = newBusiness.GetComponent<BusinessHandler>();
            newbusinessHandler.BusinessInfo = data;

            LoadManagers(newbusinessHandler);
            Text costText = newBusiness.transform.Find("PurchasePanel/Image/BuyBusinessButton/StoreCostText").GetComponent<Text>();
            Text storeName = newBusiness.transform.Find("PurchasedPanel/StoreNameText").GetComponent<Text>();
            storeName.text = data.Name;
            storeName = newBusiness.transform.Find("PurchasePanel/Image/BuyBusinessButton/StoreNameText").GetComponent<Text>();
            // Only the first business with none bought shows its price and a buy label; every
            // later row, and any owned business, shows "Locked".
            if (newbusinessHandler.BusinessInfo.BusinessCount == 0 && !firstStoreLock)
            {
                costText.text= MoneyFormat.Default(data.BaseCost);
                storeName.text = "Buy \"" + data.Name + "\"";
                firstStoreLock = true;
            }
            else
            {
                storeName.text = "\"" + data.Name + "\"";
                costText.text = "Locked";
            }

            // Passing false keeps the prefab's local layout instead of its world position.
            newBusiness.transform.SetParent(BusinessPanel.transform, false);
        }
    }

    private void LoadManagers(BusinessHandler business)
    {
        // Each manager tied to this business sets the same prefab on the row's BusinessUI, so
        // several matches end the same as one.
        foreach (var data in GameData.Managers.Where(t => t.BusinessId == business.BusinessInfo.Id))
        {
            BusinessUI ui = business.GetComponent<BusinessUI>();
            ui.Manager = ManagerPrefab;
        }
    }

    /// <summary>
    /// Replaces known bad or zero prestige values, then gives GameData to GameHandler, which
    /// CollectDataToSave reads back on each save.
    /// </summary>
    public void UpdateGameData()
    {
        if (GameData.PrestigeCost == 100000)
        {
            Debug.Log("Bad cost! Changing to good cost");
            GameData.PrestigeCost = 1000000000000000;
        }

        if (GameData.PrestigeCostMultiplier == 0)
        {
            Debug.Log("Bad cost multi! Changing to good!");
            GameData.PrestigeCostMultiplier = 2500;
        }

        if (GameData.PrestigePointMultiplier == 0)
        {
            Debug.Log("Bad points multi! Changing to good!");
            GameData.PrestigePointMultiplier = 10;
        }

        GameHandler.instance.GameDataInHandler = GameData;
    }

    /// <summary>
    /// Parses text into the property's type. Text that does not parse leaves 0. int uses the
    /// current culture, while float and double use the invariant culture. Properties of other types
    /// are left untouched.
    /// </summary>
    private void SetField(object gameData, PropertyInfo property, string txt)
    {
        if (property.PropertyType == typeof(int))
        {
            var result = 0;
            int.TryParse(txt, out result);
            property.SetValue(gameData, result);
        }
        else if (property.PropertyType == typeof(float))
        {
            var result = 0f;
            float.TryParse(txt, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
            property.SetValue(gameData, result);
        }
        else if (property.PropertyType == typeof(double))
        {
            var result = 0d;
            double.TryParse(txt, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
            property.SetValue(gameData, result);
        }
        else if (property.PropertyType == typeof(string))
        {
            property.SetValue(gameData, txt);
        }
    }

    private void ParseToGameData(GameDataModel gameData)
    {
        var properties = new List<PropertyInfo>(typeof(GameDataModel).GetProperties());
        var dataText = PlayerPrefs.GetString("Config");
        var arrayDataText = Regex.Split(dataText, "\n");
        for (var i = 0; i < 8; i += 2)
        {
            //columns
//			0 Property title
			//1 working languages
			//2 Global cost multi
			//3 Times until show prestige
			//4 Planet manager cost
			//5 Cargo manager cost
			//6 Calculation cost
			//7 version
            var str = arrayDataText[i + 1];
            var nameTexts = arrayDataText[i];
            // A pair with an empty value line is skipped and leaves those properties as they were.
            if (string.IsNullOrEmpty(str))
                continue;
            var arrayStr = str.Split(',');
            var arrayNameTexts = nameTexts.Split(',');
            for (var j = 0; j < arrayNameTexts.Length; j++)
            {
                var fieldName = arrayNameTexts[j];
                var txt = arrayStr[j];
                var property = properties.Find(f =>
                    string.Equals(f.Name, fieldName, StringComparison.CurrentCultureIgnoreCase));
                if (property != null)
                {
                    SetField(gameData, property, txt);
                }
            }
        }
    }

    private void ParseBusinesses(GameDataModel gameData)
    {
        var propertiesBusiness = new List<PropertyInfo>(typeof(BusinessModel).GetProperties());
        var propertiesMgr = new List<PropertyInfo>(typeof(ManagerModel).GetProperties());
        var dataText = PlayerPrefs.GetString("Config");
        var arrayDataText = Regex.Split(dataText, "\n");

        //column title
        var businessTitle = arrayDataText[8];
        var arrayTitle = businessTitle.Split(',');

        for (var i = 9; i < arrayDataText.Length; i++)
        {
            //columns
            //0 Column ID : will not be saved, will iterate from int 0
            //1 Name : Business X
            //2 Base cost : int parse
            //3 multiplier : int
            //4 Things per bundle : int
            //5 Things per bundle multiplier : int
            //6 Profit multiplier : int
            //7 Base income per bundle : int
            //8 Timer : float
            //9 Payback time //not needed
            //10 Upgrades for income //not needed
            //11 Restore resources ellapsed time: 0
            //12 Launch business button : True
            //13 ManagerCost
            //14 ManagerPayback
            //15 UpgradesCostMultiplier
            //16 UpgasdesIncomeMultiplier
            //17 UpgradesCapacityMultiplier
            //18 TotalBoost: 1
            //19 BotsProduced: 0
            //  20 ConveyerSpeed:0
            //  21 botsObjectSpeedAnim:0
            //  22 payBackTimeOld:0

            var business = new BusinessModel();
            var managerData = new ManagerModel();
            var str = arrayDataText[i];
            if (string.IsNullOrEmpty(str))
                continue;
            var arrayStr = str.Split(',');
            for (var j = 0; j < arrayTitle.Length; j++)
            {
                var propName = arrayTitle[j];
                var txt = arrayStr[j];
                var propertyBusiness = propertiesBusiness.Find(f =>
                    string.Equals(f.Name, propName, StringComparison.CurrentCultureIgnoreCase));
                // One column can fill both a business and a manager property when both share the
                // title's name.
                var propertyBusinessMgr = propertiesMgr.Find(f =>
                    string.Equals(f.Name, propName, StringComparison.CurrentCultureIgnoreCase));

                if (propertyBusiness != null)
                {
                    SetField(business, propertyBusiness, txt);
                }
                if (propertyBusinessMgr != null)
                {
                    SetField(managerData, propertyBusinessMgr, txt);
                }
            }

            // Ids start at 1 for the first data line. The running counters from config are then
            // reset so a new business starts unowned, with one bundle.
            business.Id = i + 1 - 9;
            business.Name = "Business " + (i + 1 - 9).ToString();
            business.BusinessCount = 0;
            business.BonusGivingLevelBots = 0;
            business.BotsProduced = 0;
            business.ConveyerSpeed = 0;
            business.TotalBundles = 1;
            managerData.BusinessId = i + 1 - 9;
            managerData.ManagerId = i + 1 - 9;
            gameData.Managers.Add(managerData);
            gameData.Businesses.Add(business);
        }
    }

    /// <summary>
    /// Replaces GameData with a new game. Config values are applied first, then the fixed starting
    /// values below overwrite any of the same names. Businesses and managers are built from config
    /// last, and the result is also stored under DefaultData.
    /// </summary>
    private void CreateDefaultGameData()
    {
        GameData = new GameDataModel();
        ParseToGameData(GameData);
        GameData.WorldName = "Default";
        GameData.CurrencyName = "Dollars";
        GameData.BonusGiverCargo = new[] { 10, 25, 50, 100, 150, 200, 250 };
        GameData.BonusGiverPlanet = new[] { 10, 25, 50, 100, 150, 250 };
        GameData.TimeStampGift = DateTime.Now;
        GameData.TimeStampDailyDelivery = DateTime.Now;
        GameData.TimeStampPremiumDelivery = DateTime.Now;
        GameData.TimeStamp = DateTime.Now;
        GameData.BotsInPlanet = 1;
        // Only the config parse above sets PlanetMineralsMax, so the first planet starts full at
        // the configured size.
        GameData.MineralsLeftInPlanet = GameData.PlanetMineralsMax;
        GameData.PlanetMineralsPrice = 1f;
        GameData.PlanetNr = 1;
        GameData.CargoLevel = 1;
        GameData.BotsMovingSpeed = 2;
        GameData.BotsLevel = 1;
        GameData.SuperCashBalance = 5;
        GameData.BotsAnimationSpeedMultiplier = 1;
        GameData.BotsLoadCap = 1;
        GameData.CargoManager = false;
        GameData.PlanetManager = false;
        GameData.DoubleCargoSpeed = 1;
        GameData.DoubleFabrics = 1;
        GameData.DoubleMineralsPrice = 1;
        GameData.IncomeX2Booster = 1;
        GameData.OfflineX2Booster = 1;
        GameData.TutorialWatched = false;
        GameData.RateUsLevel = 4;
        GameData.MaxPlanetReached = 1;
        GameData.PrestigePoints = 1;
        GameData.NotificationsEnabled = true;
        GameData.PrestigeShown = false;

        GameData.x2Chip = new ChipsModel()
        {
            xWhat = 2,
            time = 0,
            boosted = false
        };
        GameData.x4Chip = new ChipsModel()
        {
            xWhat = 4,
            time = 0,
            boosted = false
        };
        GameData.x10Chip = new ChipsModel()
        {
            xWhat = 10,
            time = 0,
            boosted = false
        };
        GameData.x50Chip = new ChipsModel()
        {
            xWhat = 50,
            time = 0,
            boosted = false
        };
        GameData.GameSettings = new GameSettingModel()
        {
            Music = true,
            SoundFx = true,
            Notifications = true
        };
        GameData.Businesses = new List<BusinessModel>();
        GameData.Managers = new List<ManagerModel>();
        ParseBusinesses(GameData);
        PlayerPrefs.SetString("DefaultData",JsonConvert.SerializeObject(GameData));
    }

    /// <summary>
    /// Builds the same default game as CreateDefaultGameData into a separate object and only stores
    /// it under DefaultData, leaving GameData as loaded.
    /// </summary>
    private void CreateDefaultData()
    {
        GameDataModel data = new GameDataModel();
        ParseToGameData(data);
        data.WorldName = "Default";
        data.CurrencyName = "Dollars";
        data.BonusGiverCargo = new[] { 10, 25, 50, 100, 150, 200, 250 };
        data.BonusGiverPlanet = new[] { 10, 25, 50, 100, 150, 250 };
        data.TimeStampGift = DateTime.Now;
        data.TimeStampDailyDelivery = DateTime.Now;
        data.TimeStampPremiumDelivery = DateTime.Now;
        data.TimeStamp = DateTime.Now;
        data.BotsInPlanet = 1;
        data.MineralsLeftInPlanet = data.PlanetMineralsMax;
        data.PlanetMineralsPrice = 1f;
        data.PlanetNr = 1;
        data.CargoLevel = 1;
        data.BotsMovingSpeed = 2;
        data.BotsLevel = 1;
        data.SuperCashBalance = 5;
        data.BotsAnimationSpeedMultiplier = 1;
        data.BotsLoadCap = 1;
        data.CargoManager = false;
        data.PlanetManager = false;
        data.DoubleCargoSpeed = 1;
        data.DoubleFabrics = 1;
        data.DoubleMineralsPrice = 1;
        data.IncomeX2Booster = 1;
        data.OfflineX2Booster = 1;
        data.TutorialWatched = false;
        data.RateUsLevel = 4;
        data.MaxPlanetReached = 1;
        data.PrestigePoints = 1;
        data.NotificationsEnabled = true;
        data.PrestigeShown = false;

        data.x2Chip = new ChipsModel()
        {
            xWhat = 2,
            time = 0,
            boosted = false
        };
        data.x4Chip = new ChipsModel()
        {
            xWhat = 4,
            time = 0,
            boosted = false
        };
        data.x10Chip = new ChipsModel()
        {
            xWhat = 10,
            time = 0,
            boosted = false
        };
        data.x50Chip = new ChipsModel()
        {
            xWhat = 50,
            time = 0,
            boosted = false
        };
        data.GameSettings = new GameSettingModel()
        {
            Music = true,
            SoundFx = true,
            Notifications = true
        };
        data.Businesses = new List<BusinessModel>();
        data.Managers = new List<ManagerModel>();
        ParseBusinesses(data);
        PlayerPrefs.SetString("DefaultData", JsonConvert.SerializeObject(data));
    }
}
