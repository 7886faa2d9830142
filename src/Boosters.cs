/*
 * Drives the boosters screen for three rewarded-ad boosters (minerals, factories, cargo). Each
 * booster keeps a state flag in the shared GameHandler data, where 1 means idle and 2 means a
 * countdown is running. A coroutine started in Start subtracts elapsed time from every running
 * timer each frame. It redraws that booster's stack label, button and clock only while GameUI is
 * in the Boosters state, and returns the booster to idle once its timer nears zero.
 * GetPrestigeClick updates prestige values, rebuilds the game data from stored defaults while
 * carrying chosen fields over, saves and reloads the first scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using System;
using Newtonsoft.Json;
using UnityEngine.SceneManagement;

public class Boosters : MonoBehaviour
{
    /// <summary>
    /// Each booster has a button, a clock text, a holder object shown while its countdown runs, and
    /// a stack label of the form n/5.
    /// </summary>
    [Header("Buttons")]
    public Button doubleMineralsBtn;
    public Text doubleMineralsBtnTimeTxt;
    public GameObject doubleMineralsTimeHolder;
    public Text howMuchTakenDoubleMineralsTxt;
    [Space]
    public Button doubleFabricsBotsBtn;
    public Text doubleFabricsBotsTimeTxt;
    public GameObject doubleFabricsTimeHolder;
    public Text howMuchTakenDoubleFabricsTxt;
    [Space]
    public Button doubleCargoSpeedBtn;
    public Text doubleCargoSpeedTimeTxt;
    public GameObject cargoSpeedTimeHolder;
    public Text howMuchTakenDoubleCargoSpeedTxt;

    int click = 0;

    public Image freeGoldBtn;

    /// <summary>
    /// Start runs once and launches the countdown loop that all three boosters share.
    /// </summary>
    private void Start()
    {
        StartCoroutine(CheckIfBoosterAvailable());
        Debug.Log("Minerls timer " + GameHandler.instance.GameDataInHandler.DoubleMineralsPriceTimer);

    }

    /// <summary>
    /// Regaining focus reruns the same delayed refresh as enabling the object.
    /// </summary>
    void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            OnEnable();
        }
    }

    /// <summary>
    /// Resets the widgets of every idle booster (state 1): button enabled, clock hidden and blank,
    /// label 0/5. A booster in any other state is left for the coroutine to draw.
    /// </summary>
    void CheckStuff()
    {
        if (GameHandler.instance.GameDataInHandler.DoubleMineralsPrice == 1)
        {
            doubleMineralsBtn.interactable = true;
            doubleMineralsTimeHolder.SetActive(false);
            doubleMineralsBtnTimeTxt.text = string.Empty;
            howMuchTakenDoubleMineralsTxt.text = "0/5";
        }

        if (GameHandler.instance.GameDataInHandler.DoubleFabrics == 1)
        {
            doubleFabricsBotsBtn.interactable = true;
            doubleFabricsTimeHolder.SetActive(false);
            doubleFabricsBotsTimeTxt.text = string.Empty;
            howMuchTakenDoubleFabricsTxt.text = "0/5";
        }
        if (GameHandler.instance.GameDataInHandler.DoubleCargoSpeed == 1)
        {
            doubleCargoSpeedBtn.interactable = true;
            cargoSpeedTimeHolder.SetActive(false);
            doubleCargoSpeedTimeTxt.text = string.Empty;
            howMuchTakenDoubleCargoSpeedTxt.text = "0/5";
        }
    }


    /// <summary>
    /// The refresh is deferred by 0.25 s. Invoke looks the method up by its name string, so
    /// CheckStuff must keep that exact name.
    /// </summary>
    void OnEnable()
    {
        Invoke("CheckStuff", 0.25f);
    }

    /// <summary>
    /// Each handler only asks AdManager to play a rewarded ad with a key string naming the booster.
    /// No booster state is changed here; the coroutine reacts once GameHandler data shows state 2.
    /// </summary>
    public void DoubleMineralsPrice()
    {
        AdManager.instance.PlayRewardedAd("DoubleMinerals");
    }

    public void DoubleFabricsRobots()
    {
        AdManager.instance.PlayRewardedAd("DoubleFactories");
    }

    public void DoubleCargoSpeed()
    {
        AdManager.instance.PlayRewardedAd("DoubleCargo");
    }

    public void AutoSkipOnePlanet()
    {
        AdManager.instance.PlayRewardedAd("SkipPlanet");
    }

    public void TEMP()
    {
        click++;
        if (click >= 10)
        {
            freeGoldBtn.color = new Color(freeGoldBtn.color.r, freeGoldBtn.color.g, freeGoldBtn.color.b, 1);
            if(click > 15)
                GameHandler.instance.AddToMoneyBalance(1e50);
            else
                GameHandler.instance.AddToMoneyBalance(10000);
        }

    }

    /// <summary>
    /// Waits half a second once, then yields every frame forever. The three booster blocks have the
    /// same shape, except that only minerals also feeds the overview clock at textsOfTimes[4] and
    /// calls UpdateBoosterOverviewUI when it ends.
    /// </summary>
    IEnumerator CheckIfBoosterAvailable()
    {
        yield return new WaitForSeconds(0.5f);

        while (true)
        {
            yield return null;

            // The timer holds seconds remaining and loses the frame's deltaTime each pass, so at
            // 60 fps one frame removes about 0.0167 s.
            if (GameHandler.instance.GameDataInHandler.DoubleMineralsPrice == 2)
            {
                GameHandler.instance.AddDoubleMineralsTimter(-Time.deltaTime);
                TimeSpan timeSpan = TimeSpan.FromSeconds(GameHandler.instance.GameDataInHandler.DoubleMineralsPriceTimer);
                string text = string.Format("{0:D2}:{1:D2}:{2:D2}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
                // The overview clock is written every frame while minerals is running, not only on
                // the Boosters screen.
                GameUI.instance.textsOfTimes[4].text = text;
                // Label, button and clock are refreshed only while the Boosters screen is current;
                // elsewhere just the countdown and the expiry check run.
                if (GameUI.instance.CurrentState == GameUI.State.Boosters)
                {
                    // The stack label comes from a chain of separate ifs where the last match
                    // wins, each stack being worth 14400 s. Example: 30000 s left matches > 14400
                    // (2/5) and > 28800 (3/5) but not > 43200, so the label ends as 3/5.
                    if (GameHandler.instance.GameDataInHandler.DoubleMineralsPriceTimer == 0)
                    {
                        howMuchTakenDoubleMineralsTxt.text = "0/5";
                    }

                    

                    // 1/5 covers any nonzero time below one stack's worth.
                    if (GameHandler.instance.GameDataInHandler.DoubleMineralsPriceTimer < 14400 && GameHandler.instance.GameDataInHandler.DoubleMineralsPriceTimer != 0)
                    {
                        howMuchTakenDoubleMineralsTxt.text = "1/5";
                    }

                    if (GameHandler.instance.GameDataInHandler.DoubleMineralsPriceTimer > 14400)
                    {
                        howMuchTakenDoubleMineralsTxt.text = "2/5";
                    }

                    if (GameHandler.instance.GameDataInHandler.DoubleMineralsPriceTimer > 14400 * 2)
                    {
                        howMuchTakenDoubleMineralsTxt.text = "3/5";
                    }

                    if (GameHandler.instance.GameDataInHandler.DoubleMineralsPriceTimer > 14400 * 3)
                    {
                        howMuchTakenDoubleMineralsTxt.text = "4/5";
                    }

                    // More than 57600 s left means five stacks; the button is then disabled until
                    // the time falls to four stacks' worth or less.
                    if (GameHandler.instance.GameDataInHandler.DoubleMineralsPriceTimer > 14400 * 4)
                    {
                        howMuchTakenDoubleMineralsTxt.text = "<color=#00FB41FF>5/5</color>";
                        doubleMineralsBtn.interactable = false;
                    }
                    else
                    {
                        doubleMineralsBtn.interactable = true;
                    }


                    // The holder is only switched on here; it is hidden in the expiry branch below
                    // or in CheckStuff.
                    if (GameHandler.instance.GameDataInHandler.DoubleMineralsPriceTimer != 0 && !doubleMineralsTimeHolder.activeSelf)
                    {
                        doubleMineralsTimeHolder.SetActive(true);
                    }


                    // Formats as HH:MM:SS from the TimeSpan's Hours, Minutes and Seconds parts;
                    // for example 5025 s gives 01:23:45.
                    TimeSpan timeSpan1 = TimeSpan.FromSeconds(GameHandler.instance.GameDataInHandler.DoubleMineralsPriceTimer);
                    string text1 = string.Format("{0:D2}:{1:D2}:{2:D2}", timeSpan1.Hours, timeSpan1.Minutes, timeSpan1.Seconds);
                    doubleMineralsBtnTimeTxt.text = text1;
                }
                // Expiry uses a 0.1 s margin because a float counted down by frame deltas need not
                // land exactly on 0. It runs whatever screen is shown: state goes back to 1 with
                // timer 0, the widgets are reset and the overview UI is refreshed.
                if (GameHandler.instance.GameDataInHandler.DoubleMineralsPriceTimer <= 0.1f)
                {
                    doubleMineralsBtn.interactable = true;
                    GameHandler.instance.SetDoubleMineralsPrice(1);
                    GameHandler.instance.SetDoubleMineralsTimer(0);
                    doubleMineralsTimeHolder.SetActive(false);
                    doubleMineralsBtnTimeTxt.text = string.Empty;
                    howMuchTakenDoubleMineralsTxt.text = "0/5";
                    GameUI.instance.UpdateBoosterOverviewUI();
                }
            }

            // Same flow as minerals for the factories booster, without the overview clock.
            if (GameHandler.instance.GameDataInHandler.DoubleFabrics == 2)
            {
                GameHandler.instance.AddDoubleFabricsTimter(-Time.deltaTime);

                if (GameUI.instance.CurrentState == GameUI.State.Boosters)
                {
                    if (GameHandler.instance.GameDataInHandler.DoubleFabricsTimer == 0)
                    {
                        howMuchTakenDoubleFabricsTxt.text = "0/5";
                    }

                    if (GameHandler.instance.GameDataInHandler.DoubleFabricsTimer < 14400 && GameHandler.instance.GameDataInHandler.DoubleFabricsTimer != 0)
                    {
                        howMuchTakenDoubleFabricsTxt.text = "1/5";
                    }

                    if (GameHandler.instance.GameDataInHandler.DoubleFabricsTimer > 14400)
                    {
                        howMuchTakenDoubleFabricsTxt.text = "2/5";
                    }

                    if (GameHandler.instance.GameDataInHandler.DoubleFabricsTimer > 14400 * 2)
                    {
                        howMuchTakenDoubleFabricsTxt.text = "3/5";
                    }

                    if (GameHandler.instance.GameDataInHandler.DoubleFabricsTimer > 14400 * 3)
                    {
                        howMuchTakenDoubleFabricsTxt.text = "4/5";
                    }

                    if (GameHandler.instance.GameDataInHandler.DoubleFabricsTimer > 14400 * 4)
                    {
                        howMuchTakenDoubleFabricsTxt.text = "<color=#00FB41FF>5/5</color>";
                        doubleFabricsBotsBtn.interactable = false;
                    }
                    else
                    {
                        doubleFabricsBotsBtn.interactable = true;
                    }

                    if (GameHandler.instance.GameDataInHandler.DoubleFabricsTimer != 0 && !doubleFabricsTimeHolder.activeSelf)
                    {
                        doubleFabricsTimeHolder.SetActive(true);
                    }

                    TimeSpan timeSpan1 = TimeSpan.FromSeconds(GameHandler.instance.GameDataInHandler.DoubleFabricsTimer);
                    string text1 = string.Format("{0:D2}:{1:D2}:{2:D2}", timeSpan1.Hours, timeSpan1.Minutes, timeSpan1.Seconds);
                    doubleFabricsBotsTimeTxt.text = text1;
                }
                // Factories expiry resets state, timer and widgets but does not call
                // UpdateBoosterOverviewUI.
                if (GameHandler.instance.GameDataInHandler.DoubleFabricsTimer <= 0.1f)
                {
                    doubleFabricsBotsBtn.interactable = true;
                    GameHandler.instance.SetDoubleFabrics(1);
                    GameHandler.instance.SetDoubleFabricsTimer(0);
                    doubleFabricsTimeHolder.SetActive(false);
                    doubleFabricsBotsTimeTxt.text = string.Empty;
                    howMuchTakenDoubleFabricsTxt.text = "0/5";
                }
            }

            // Same flow again for the cargo booster.
            if (GameHandler.instance.GameDataInHandler.DoubleCargoSpeed == 2)
            {
                GameHandler.instance.AddDoubleCargoTimer(-Time.deltaTime);
                if (GameUI.instance.CurrentState == GameUI.State.Boosters)
                {
                    if (GameHandler.instance.GameDataInHandler.DoubleCargoSpeedTimer == 0)
                    {
                        howMuchTakenDoubleCargoSpeedTxt.text = "0/5";
                    }

                    if (GameHandler.instance.GameDataInHandler.DoubleCargoSpeedTimer < 14400 && GameHandler.instance.GameDataInHandler.DoubleCargoSpeedTimer != 0)
                    {
                        howMuchTakenDoubleCargoSpeedTxt.text = "1/5";
                    }

                    if (GameHandler.instance.GameDataInHandler.DoubleCargoSpeedTimer > 14400)
                    {
                        howMuchTakenDoubleCargoSpeedTxt.text = "2/5";
                    }

                    if (GameHandler.instance.GameDataInHandler.DoubleCargoSpeedTimer > 14400 * 2)
                    {
                        howMuchTakenDoubleCargoSpeedTxt.text = "3/5";
                    }

                    if (GameHandler.instance.GameDataInHandler.DoubleCargoSpeedTimer > 14400 * 3)
                    {
                        howMuchTakenDoubleCargoSpeedTxt.text = "4/5";
                    }

                    if (GameHandler.instance.GameDataInHandler.DoubleCargoSpeedTimer > 14400 * 4)
                    {
                        howMuchTakenDoubleCargoSpeedTxt.text = "<color=#00FB41FF>5/5</color>";
                        doubleCargoSpeedBtn.interactable = false;
                    }
                    else
                    {
                        doubleCargoSpeedBtn.interactable = true;
                    }

                    if (GameHandler.instance.GameDataInHandler.DoubleCargoSpeedTimer != 0 && !cargoSpeedTimeHolder.activeSelf)
                    {
                        cargoSpeedTimeHolder.SetActive(true);
                    }

                    TimeSpan timeSpan1 = TimeSpan.FromSeconds(GameHandler.instance.GameDataInHandler.DoubleCargoSpeedTimer);
                    string text1 = string.Format("{0:D2}:{1:D2}:{2:D2}", timeSpan1.Hours, timeSpan1.Minutes, timeSpan1.Seconds);
                    doubleCargoSpeedTimeTxt.text = text1;
                }
                // Cargo expiry also leaves the overview UI alone.
                if (GameHandler.instance.GameDataInHandler.DoubleCargoSpeedTimer <= 0.1f)
                {
                    doubleCargoSpeedBtn.interactable = true;
                    GameHandler.instance.SetDoubleCargoSpeed(1);
                    GameHandler.instance.SetDoubleCargoTimer(0f);
                    howMuchTakenDoubleCargoSpeedTxt.text = "0/5";
                    cargoSpeedTimeHolder.SetActive(false);
                    doubleCargoSpeedTimeTxt.text = string.Empty;
                }
            }
            
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.M))
        {
            GameHandler.instance.AddToMoneyBalance(1e50);
        }
        if (Input.GetKeyDown(KeyCode.K))
        {
            GameHandler.instance.AddToMoneyBalance(10000);
        }

        if (Input.GetKeyDown(KeyCode.L))
        {
            GameHandler.instance.AddToMoneyBalance(1e21);
        }

        if (Input.GetKeyDown(KeyCode.P))
        {
            GameHandler.instance.AddToMoneyBalance(10000000);
        }
    }

    /// <summary>
    /// Order matters: prestige values are updated first, then captured before GameDataInHandler is
    /// replaced, so the new values survive the reset.
    /// </summary>
    public void GetPrestigeClick()
    {
        // The button is disabled first so it cannot be pressed again while the reset and scene
        // load are under way.
        GameUI.instance.getPrestigeBtn.GetComponent<Button>().interactable = false;
        // Points use the level before it is incremented: with multiplier 2 and level 3 this passes
        // 2^3 = 8.
        GameHandler.instance.SetPrestigePoints(Math.Pow(GameHandler.instance.GameDataInHandler.PrestigePointMultiplier, GameHandler.instance.GameDataInHandler.PrestigeLevel));
        GameHandler.instance.SetMoneyBalance(0);
        // Player worth drops by PrestigeCost × PrestigeCostMultiplier^(level − 1), again using the
        // old level. Cost 1000, multiplier 1.5 and level 3 subtract 1000 × 1.5² = 2250.
        GameHandler.instance.AddPlayerWorth(-(GameHandler.instance.GameDataInHandler.PrestigeCost * Math.Pow(GameHandler.instance.GameDataInHandler.PrestigeCostMultiplier, GameHandler.instance.GameDataInHandler.PrestigeLevel - 1)));
        GameHandler.instance.AddPrestigeLevel(1);

        #region Saving data

        // Snapshot of each field that should outlive the prestige; any field not listed here comes
        // back from the default data instead. The money balance is read after being zeroed, so it
        // stays 0.
        double prestigePoints = GameHandler.instance.GameDataInHandler.PrestigePoints;
        double balance = GameHandler.instance.GameDataInHandler.CurrentBalanceOfMoney;
        double playerWorth = GameHandler.instance.GameDataInHandler.PlayerWorth;
        double prestigeLevel = GameHandler.instance.GameDataInHandler.PrestigeLevel;
        double superCash = GameHandler.instance.GameDataInHandler.SuperCashBalance;
        List<ChipsModel> chips = GameHandler.instance.GameDataInHandler.Chips;
        ChipsModel x2 = GameHandler.instance.GameDataInHandler.x2Chip;
        ChipsModel x4 = GameHandler.instance.GameDataInHandler.x4Chip;
        ChipsModel x10 = GameHandler.instance.GameDataInHandler.x10Chip;
        ChipsModel x50 = GameHandler.instance.GameDataInHandler.x50Chip;
        bool notificationsEnabled = GameHandler.instance.GameDataInHandler.NotificationsEnabled;
        int skipPlanets = GameHandler.instance.GameDataInHandler.SkipPlanets;
        float doubleCargoSpeed = GameHandler.instance.GameDataInHandler.DoubleCargoSpeed;
        float doubleCargoSpeedTimer = GameHandler.instance.GameDataInHandler.DoubleCargoSpeedTimer;
        double doubleMineralsPrice = GameHandler.instance.GameDataInHandler.DoubleMineralsPrice;
        float doubleMineralsPriceTimer = GameHandler.instance.GameDataInHandler.DoubleMineralsPriceTimer;
        double doubleFabrics = GameHandler.instance.GameDataInHandler.DoubleFabrics;
        float doubleFabricsTimer = GameHandler.instance.GameDataInHandler.DoubleFabricsTimer;
        int maxPlanetReached = GameHandler.instance.GameDataInHandler.MaxPlanetReached;
        string language = GameHandler.instance.GameDataInHandler.Language;
        double offlineX2Booster = GameHandler.instance.GameDataInHandler.OfflineX2Booster;
        double incomeX2Booster = GameHandler.instance.GameDataInHandler.IncomeX2Booster;
        int daysLeftDailyDelivery = GameHandler.instance.GameDataInHandler.DaysLeftDailyDelivery;
        int daysLeftPremiumDelivery = GameHandler.instance.GameDataInHandler.DaysLeftPremiumDelivery;
        double dailyDeliveryCash = GameHandler.instance.GameDataInHandler.DailyDeliveryCash;
        double premiumDelveryCash = GameHandler.instance.GameDataInHandler.PremiumDeliveryCash;
        bool rated = GameHandler.instance.GameDataInHandler.Rated;
        DateTime timeStampDailyDelivery = GameHandler.instance.GameDataInHandler.TimeStampDailyDelivery;
        DateTime timeStampPremiumDelivery = GameHandler.instance.GameDataInHandler.TimeStampPremiumDelivery;
        DateTime timeStampGift = GameHandler.instance.GameDataInHandler.TimeStampGift;
        int rewardNr = GameHandler.instance.GameDataInHandler.RewardNr;
        bool prestigeShown = GameHandler.instance.GameDataInHandler.PrestigeShown;

        #endregion

        // Replaces the whole data object with a fresh one deserialized from the JSON stored under
        // the DefaultData PlayerPrefs key.
        GameHandler.instance.GameDataInHandler = JsonConvert.DeserializeObject<GameDataModel>(PlayerPrefs.GetString("DefaultData"));

        #region Load Data

        GameHandler.instance.SetPrestigePoints(prestigePoints);
        GameHandler.instance.SetMoneyBalance(balance);
        GameHandler.instance.SetPlayerWorth(playerWorth);
        GameHandler.instance.SetPrestigeLevel(prestigeLevel);
        GameHandler.instance.SetSuperCash(superCash);
        GameHandler.instance.SetChipsList(chips);
        GameHandler.instance.Setx2Chip(x2);
        GameHandler.instance.Setx4Chip(x4);
        GameHandler.instance.Setx10Chip(x10);
        GameHandler.instance.Setx50Chip(x50);
        // Tutorial watched is forced to true rather than restored from the snapshot.
        GameHandler.instance.SetTutorialWatched(true);
        GameHandler.instance.SetNotificationsEnabled(notificationsEnabled);
        GameHandler.instance.SetSkipPlanets(skipPlanets);
        GameHandler.instance.SetDoubleCargoSpeed(doubleCargoSpeed);
        GameHandler.instance.SetDoubleCargoTimer(doubleCargoSpeedTimer);
        GameHandler.instance.SetDoubleMineralsPrice(doubleMineralsPrice);
        GameHandler.instance.SetDoubleMineralsTimer(doubleMineralsPriceTimer);
        GameHandler.instance.SetDoubleFabrics(doubleFabrics);
        GameHandler.instance.SetDoubleFabricsTimer(doubleFabricsTimer);
        GameHandler.instance.SetMaxPlanet(maxPlanetReached);
        GameHandler.instance.SetLanguage(language);
        GameHandler.instance.SetOfflineX2Booster(offlineX2Booster);
        GameHandler.instance.Setx2IncomeBooster(incomeX2Booster);
        GameHandler.instance.SetDaysLeftDailyDelivery(daysLeftDailyDelivery);
        GameHandler.instance.SetDaysLeftPremiumDelivery(daysLeftPremiumDelivery);
        GameHandler.instance.SetDailyDeliveryCash(dailyDeliveryCash);
        GameHandler.instance.SetPremiumDeliveryCash(premiumDelveryCash);
        GameHandler.instance.SetRatedBool(rated);
        GameHandler.instance.SetTimeStampGift(timeStampGift);
        GameHandler.instance.SetRewardedNr(rewardNr);
        GameHandler.instance.SetTimeStampDailyDelivery(timeStampDailyDelivery);
        GameHandler.instance.SetTimeStampPremiumDelivery(timeStampPremiumDelivery);
        // TimeStamp is not carried over; it is set straight on the new data object to the current
        // local time.
        GameHandler.instance.GameDataInHandler.TimeStamp = DateTime.Now;
        GameHandler.instance.SetPrestigeShown(prestigeShown);
        // The reset data is saved before the scene at build index 0 is loaded.
        PersistData.instance.Save();

        #endregion

        SceneManager.LoadScene(0);
    }

}
