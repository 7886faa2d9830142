/*
 * Keeps the main screen's texts in step with GameHandler's data: UpdateUI runs on every balance
 * change and when saved data finishes loading, and while the cargo or bots upgrade panel is open
 * it also refreshes that panel's preview. Every dialog opens through OpenPanel, which hides the
 * dialog already open and records the screen State. Short notices run as coroutines, and a
 * per-notice counter stops an older show from hiding a newer one. Offline earnings add up in
 * idleMoney while the welcome-back panel stays open, and are paid only by CollectIdleMoney.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's screen: the main texts, the shared panels of the upgrade windows and the dialogs.
/// Only one dialog is open at a time; DialogClose closes it and goes back to InMain.
/// </summary>
public class GameUI : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so scripts such as Tutorial can reach tutorialHand through it from their Start
    /// onward.
    /// </summary>
    public static GameUI instance;

    public enum State { InMain, Showing, Boosters }

    /// <summary>
    /// Boosters only while the boosters panel is open; DialogClose always sets it back to InMain.
    /// </summary>
    public State CurrentState = State.InMain;

    [Header("Main screen")]
    public Text moneyText;
    public Text superCashText;
    public Text planetNrText;
    public Text mineralsLeftInPlanet;
    public Text botsOnPlanetText;
    public GameObject getPrestigeBtn;
    public Button collectMineralsBtn;
    public Button planetManagerBtn;
    public Image planetManagerImage;
    public GameObject planetEmpty;
    /// <summary>
    /// Tutorial shows index 0 for the first tap and index 1 for the cargo ship, one at a time.
    /// </summary>
    public GameObject[] tutorialHand;

    [Header("Dialogs")]
    public GameObject botsUpgradePanel;
    public GameObject cargoShopPanel;
    public GameObject factoryUpgradePanel;
    public GameObject dailyBonusPanel;
    public GameObject rateGamePanel;
    public GameObject boostersPanel;
    /// <summary>
    /// OpenSpecialOffer indexes this directly, so an index outside it throws.
    /// </summary>
    public GameObject[] specialOffers;
    public GameObject welcomeBackPanel;
    public Text idleTimeText;
    public Text idleMoneyText;

    [Header("Notices")]
    public GameObject notEnoughGoldPanel;
    public GameObject boosterAddedPanel;
    public GameObject adNotLoadedPanel;
    public Text adNotLoadedText;
    /// <summary>
    /// Used by the not-enough-gold and booster-added notices; ShowAdNotLoaded takes its own
    /// duration.
    /// </summary>
    public float noticeSeconds = 1.5f;

    [Header("Bots upgrade panel")]
    public Text botsloadCapTxt;
    public Text botsDiggingSpeedTxt;
    public Text botsSpeedTxt;
    public Text botsTotalMiningTxt;
    public Text nextbotsloadCapTxt;
    public Text nextbotsDiggingSpeedTxt;
    public Text nextbotsSpeedTxt;
    public Text nextbotsTotalMiningTxt;
    public Text botsCurrentLevel;
    public Text botsBuyxWhatTxt;
    public Text botsUpgradePanelProgressTxt;
    public Image botsUpgradePanelProgressBar;
    public Button botsUpgradeBtn;
    public Text botsUpgradeBtnTxt;
    public GameObject x1Btn;
    public GameObject x10Btn;
    public GameObject x50Btn;
    public GameObject xMaxBtn;

    [Header("Cargo upgrade panel")]
    public Text loadCapTxt;
    public Text loadingSpeedTxt;
    public Text cargoSpeedTxt;
    public Text totalTransferTxt;
    public Text nextLoadCapTxt;
    public Text nextLoadingSpeedTxt;
    public Text nextCargoSpeedTxt;
    public Text nextTotalTransferTxt;
    public Text cargoCurrentLevel;
    public Text cargoBuyxWhatTxt;
    public Text cargoUpgradePanelProgressTxt;
    public Image cargoUpgradePanelProgressBar;
    public Button cargoUpgradeBtn;
    public Text cargoUpgradeBtnTxt;
    public GameObject rewardCargoBtn;
    public GameObject x1CargoBtn;
    public GameObject x10CargoBtn;
    public GameObject x50CargoBtn;
    public GameObject xMaxCargoBtn;
    public Button cargoRallyBtn;
    public Button unlockCargoManager;
    public Image cargoManagerImage;

    [Header("Factory upgrade panel")]
    public Text totalProductionTxt;
    public Text totalBundles;
    public Text speedTxt;
    public Text robotBundleTxt;
    public Text nextTotalProductionTxt;
    public Text nextTotalBundles;
    public Text nextSpeedTxt;
    public Text nextRobotBundleTxt;
    public Text currentLevel;
    public Text expandByTxt;
    public Text upgradePanelProgressTxt;
    public Image upgradePanelProgressBar;
    public Button upgradeBtn;
    public Text upgradeBtnTxt;
    public GameObject rewardFactoryBtn;
    public Button expandBtn;
    public Button expandBtn10;
    public Button expandBtn50;
    public Button expandBtnMax;
    public GameObject x1FactoryBtn;
    public GameObject x10FactoryBtn;
    public GameObject x50FactoryBtn;
    public GameObject xMaxFactoryBtn;

    [Header("Boosters")]
    public Text[] textsOfTimes;
    public Button getx2GoldAdBtn;
    public Button skipOnePlanetBtn;
    public Text howMuchTakenSkipPlanetTxt;

    [Header("Shop")]
    public Text priceGrandOffer;
    public Text priceStarterOffer;
    public Text price300;
    public Text price850;
    public Text price1700;
    public Text price3600;
    public Text price9500;
    public Text price20000;
    public Text price2xIncome;
    public Text price2xOffline;
    public Text priceDailyDelivery;
    public Text pricePremiumDelivery;
    public GameObject cashHolderDaily;
    public GameObject cashHolderPremium;
    public Text cashTxtDaily;
    public Text cashTxtPremium;
    public GameObject deliveredButton;
    public GameObject offlineIdleHave;
    public GameObject idleHave;
    public GameObject grandOfferIcon;
    public GameObject starterOfferIcon;
    public GameObject[] turnOffline;

    /// <summary>
    /// The one dialog currently shown, or null when none is open.
    /// </summary>
    private GameObject openPanel;
    /// <summary>
    /// Offline earnings not yet paid; it grows while the welcome-back panel stays open and is
    /// zeroed when collected.
    /// </summary>
    private double idleMoney;
    /// <summary>
    /// How many times each notice has been shown; a ShowFor coroutine hides its notice only if no
    /// later show has started.
    /// </summary>
    private Dictionary<GameObject, int> noticeShows = new Dictionary<GameObject, int>();

    void Awake()
    {
        instance = this;
    }

    void OnEnable()
    {
        // Both events are static, so the handler is removed in OnDisable to stop a disabled or
        // destroyed UI from still being called.
        GameHandler.OnUpdateBalance += UpdateUI;
        PersistData.OnloadDataComplete += UpdateUI;
    }

    void OnDisable()
    {
        GameHandler.OnUpdateBalance -= UpdateUI;
        PersistData.OnloadDataComplete -= UpdateUI;
    }

    public void UpdateUI()
    {
        // The events can fire before GameHandler or its data exists; in that case no text is
        // touched.
        if (GameHandler.instance == null || GameHandler.instance.GameDataInHandler == null)
        {
            return;
        }
        GameDataModel data = GameHandler.instance.GameDataInHandler;
        moneyText.text = MoneyFormat.Default(data.CurrentBalanceOfMoney);
        superCashText.text = MoneyFormat.Default(data.SuperCashBalance);
        planetNrText.text = data.PlanetNr.ToString();
        UpdatePlanetUI();
        // Same price that Boosters.GetPrestigeClick takes from PlayerWorth.
        double prestigePrice = data.PrestigeCost * Math.Pow(data.PrestigeCostMultiplier, data.PrestigeLevel - 1);
        // Example: PrestigeCost 1000, multiplier 2, level 3 gives 1000 × 2² = 4000, so the button
        // is enabled from PlayerWorth 4000. At level 1 the exponent is 0 and the price is
        // PrestigeCost itself.
        getPrestigeBtn.GetComponent<Button>().interactable = data.PlayerWorth >= prestigePrice;
        // The open upgrade panels follow the money, as the factory panel does: their next buy
        // applies the gains they preview.
        if (cargoShopPanel.activeSelf)
        {
            Cargo.instance.UpdateCargoUpgradeUI();
        }
        if (botsUpgradePanel.activeSelf)
        {
            Planets.instance.UpdateBotsUpgradeUI();
        }
    }

    public void UpdatePlanetUI()
    {
        GameDataModel data = GameHandler.instance.GameDataInHandler;
        // Rounded first because MoneyFormat shows up to two decimals below 1000; 12.4 minerals
        // show as "12".
        mineralsLeftInPlanet.text = MoneyFormat.Default(Math.Round(data.MineralsLeftInPlanet));
        botsOnPlanetText.text = MoneyFormat.Default(Math.Round(data.BotsInPlanet));
    }

    #region Dialogs
    void OpenPanel(GameObject panel, State state)
    {
        // Reopening the panel already open leaves it shown and only updates State.
        if (openPanel != null && openPanel != panel)
        {
            openPanel.SetActive(false);
        }
        openPanel = panel;
        panel.SetActive(true);
        CurrentState = state;
    }

    public void DialogClose()
    {
        if (openPanel != null)
        {
            openPanel.SetActive(false);
            openPanel = null;
        }
        // Runs even when nothing is open, so the state is always InMain afterwards.
        CurrentState = State.InMain;
    }

    public void WorldButtonClick()
    {
        OpenPanel(botsUpgradePanel, State.Showing);
    }

    public void ShipShopButtonClick()
    {
        OpenPanel(cargoShopPanel, State.Showing);
    }

    public void FactoryUpgradeClick()
    {
        OpenPanel(factoryUpgradePanel, State.Showing);
    }

    public void BoostersButtonClick()
    {
        OpenPanel(boostersPanel, State.Boosters);
        // Filled once when the panel opens; this method does not refresh it again.
        UpdateBoosterOverviewUI();
    }

    public void OpenDailyBonus()
    {
        OpenPanel(dailyBonusPanel, State.Showing);
    }

    public void OpenSpecialOffer(int i)
    {
        OpenPanel(specialOffers[i], State.Showing);
    }

    public void OpenRateGame()
    {
        OpenPanel(rateGamePanel, State.Showing);
    }

    /// <summary>
    /// Shows what was earned while away, with what the open panel still holds. Nothing is added
    /// here: the panel's collect button adds it once, or the "doubleIdleGold" ad adds it twice.
    /// </summary>
    public void WelcomeBack(double idleTime, double money)
    {
        // If the panel is already open, the new amount is added to what it holds: 500 shown plus
        // 200 shows 700. If the panel is closed, the sum restarts from money.
        idleMoney = (welcomeBackPanel.activeSelf ? idleMoney : 0) + money;
        // idleTime is in seconds; TimeText renders it as hours:minutes:seconds.
        idleTimeText.text = TimeText(idleTime);
        idleMoneyText.text = MoneyFormat.Default(Math.Round(idleMoney));
        OpenPanel(welcomeBackPanel, State.Showing);
    }

    public double GetIdleMoney()
    {
        return idleMoney;
    }

    public void CollectIdleMoney()
    {
        GameHandler.instance.AddToMoneyBalance(idleMoney);
        // Zeroed after paying, so a second call before the next WelcomeBack adds nothing.
        idleMoney = 0;
        DialogClose();
    }
    #endregion

    #region Notices
    public void ShowNotEnoughGold()
    {
        AudioHandler.instance.PlayNoCashSfx();
        StartCoroutine(ShowFor(notEnoughGoldPanel, noticeSeconds));
    }

    public void BoosterAdded()
    {
        StartCoroutine(ShowFor(boosterAddedPanel, noticeSeconds));
    }

    public void ShowAdNotLoaded(string message, float seconds)
    {
        adNotLoadedText.text = message;
        StartCoroutine(ShowFor(adNotLoadedPanel, seconds));
    }

    IEnumerator ShowFor(GameObject notice, float seconds)
    {
        // Example: a first call records 1, and a second call within the wait records 2. When the
        // first wait ends it finds 2 rather than 1 and leaves the notice visible, and the second
        // call hides it.
        int shows;
        // A notice never shown before leaves shows at 0, so its first count is 1.
        noticeShows.TryGetValue(notice, out shows);
        noticeShows[notice] = ++shows;
        notice.SetActive(true);
        yield return new WaitForSeconds(seconds);
        // A later call showed it again and hides it itself.
        if (noticeShows[notice] == shows)
        {
            notice.SetActive(false);
        }
    }

    public IEnumerator ShowEmptyPlanet()
    {
        // Shows the panel and ends at once; the panel stays up until PlanetEmptyButtonFade hides
        // it.
        planetEmpty.SetActive(true);
        yield break;
    }

    public void PlanetEmptyButtonFade()
    {
        planetEmpty.SetActive(false);
    }
    #endregion

    /// <summary>
    /// Times left of the x2, x4, x10 and x50 chips in textsOfTimes[0] to [3] and of double minerals
    /// in [4]; a boost that is not running shows nothing. Then the planet skips taken.
    /// </summary>
    public void UpdateBoosterOverviewUI()
    {
        GameDataModel data = GameHandler.instance.GameDataInHandler;
        ChipsModel[] chips = { data.x2Chip, data.x4Chip, data.x10Chip, data.x50Chip };
        for (int i = 0; i < chips.Length; i++)
        {
            // A chip counts as running only when it is non-null, flagged boosted and still has
            // time left.
            bool running = chips[i] != null && chips[i].boosted && chips[i].time > 0;
            textsOfTimes[i].text = running ? TimeText(chips[i].time) : string.Empty;
        }
        // Double minerals counts as running only when the price factor is exactly 2 and its timer
        // is positive.
        bool doubleMinerals = data.DoubleMineralsPrice == 2 && data.DoubleMineralsPriceTimer > 0;
        textsOfTimes[4].text = doubleMinerals ? TimeText(data.DoubleMineralsPriceTimer) : string.Empty;
        // The skip count as AdManager writes it when a skip is added; five is the most.
        howMuchTakenSkipPlanetTxt.text = data.SkipPlanets < 5 ? data.SkipPlanets + "/5" : "<color=#00FB41FF>" + data.SkipPlanets + "/5</color>";
        // From five skips onward the count turns green and the skip button is disabled.
        skipOnePlanetBtn.interactable = data.SkipPlanets < 5;
    }

    static string TimeText(double seconds)
    {
        // Hours come from TotalHours, so they are not wrapped at a day: 3725 s gives "01:02:05"
        // and 90000 s gives "25:00:00". Fractions of a second are dropped.
        TimeSpan time = TimeSpan.FromSeconds(seconds);
        return string.Format("{0:D2}:{1:D2}:{2:D2}", (int)time.TotalHours, time.Minutes, time.Seconds);
    }
}
