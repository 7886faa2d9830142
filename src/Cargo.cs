/*
 * Runs a cargo ship that flies down a column of business rows, loads produced bots from each row
 * until it is full or no later row holds bots, then flies through a portal to a planet base and
 * unloads the load into the planet's bot count. The AnimateCargoShip coroutine carries the whole
 * trip: a click through CargoCollectBots starts one trip, and owning the cargo manager makes its
 * do-while loop repeat trips. Upgrades go through UpgradeCargoShip and UpgradeCargo, which add
 * stat deltas that UpdateCargoUpgradeUI computes into the add* fields, so the UI refresh must run
 * for the current level and step before an upgrade is applied. Persistent stats are read from and
 * written through GameHandler.instance, and checkCR keeps a second coroutine from being started
 * over a running one.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene component that owns the ship's UI transforms, animators and box objects, and is reached
/// through the static instance.
/// </summary>
public class Cargo : MonoBehaviour
{
    public RectTransform cargoShip;
    public Text cargoText;
    public Image cargoImage;
    /// <summary>
    /// stop1 is the first tween target when heading to base, portal is the second tween target and
    /// the respawn point (25 units below it), and stop2 is the y the ship descends to after
    /// returning.
    /// </summary>
    public RectTransform stop1;
    public RectTransform portal;
    public RectTransform stop2;
    /// <summary>
    /// Assigned in Awake, so with several Cargo components the last one to wake is the one stored.
    /// </summary>
    public static Cargo instance;
    /// <summary>
    /// AnimateCargoShip indexes entries 0 to 3 directly, so this needs at least four objects.
    /// </summary>
    public GameObject[] cargoBoxes;
    /// <summary>
    /// BotsAmountChanged enables the first ActiveBots entries and clamps ActiveBots to this length.
    /// </summary>
    public GameObject[] bots;
    public Animator planetCargoShip;
    public Animator portalAnimator;
    /// <summary>
    /// The first `boxes` entries (one to four) are shown at the planet and unloaded one at a time,
    /// so this needs at least four objects.
    /// </summary>
    public GameObject[] cargoPlanetBoxes;

    // CARGO SHIP UPGRADES VALUE INCREASE
    [SerializeField]
    private float addCargoSpeed = 0;

    /// <summary>
    /// Written by UpdateCargoUpgradeUI as next-step load speed minus current load speed and added
    /// by UpgradeCargo.
    /// </summary>
    [SerializeField]
    private float addCargoLoadSpeed = 0;

    /// <summary>
    /// Kept as a double like CargoTransferAmount, while the two speed deltas are cast to float when
    /// computed.
    /// </summary>
    [SerializeField]
    private double addCargoTransferAmount = 0;

    /// <summary>
    /// True from the moment the planet ship is sent to base until the leave animation's wait has
    /// finished.
    /// </summary>
    public bool cargoIsNearBase;
    /// <summary>
    /// Set at the start of each coroutine pass and cleared when a delivery completes;
    /// UnlockCargoManager starts a coroutine only while it is clear.
    /// </summary>
    private bool checkCR;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        // Shows the current load rounded to a whole number.
        cargoText.text = MoneyFormat.Default(System.Math.Round(GameHandler.instance.TakenCargo));
        cargoIsNearBase = false;
        // If the manager is already owned, the manual button is disabled and the looping coroutine
        // starts right away, with no click needed.
        if (GameHandler.instance.GameDataInHandler.CargoManager)
        {
            GameUI.instance.cargoRallyBtn.interactable = false;
            GameUI.instance.unlockCargoManager.gameObject.SetActive(false);
            GameUI.instance.cargoManagerImage.gameObject.SetActive(true);
            StartCoroutine(AnimateCargoShip());
        }
        // Syncs the visible bots with the saved ActiveBots count as soon as the scene starts.
        BotsAmountChanged();
    }

    /// <summary>
    /// On regaining focus the bot display is resynced after a one-second delay and the business
    /// list is rebuilt.
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            OnEnable();
            // GetComponentsInChildren returns components in hierarchy order, and AnimateCargoShip
            // visits rows in this array order, so the children's order under ListPanel sets the
            // ship's route.
            GameHandler.instance.businessHandlers = GameObject.FindGameObjectWithTag("ListPanel").GetComponentsInChildren<BusinessHandler>();
        }
    }

    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            OnDisable();
        }
    }

    private void OnEnable()
    {
        // Invoke looks the method up by its string name, so renaming BotsAmountChanged would make
        // this call find nothing.
        Invoke("BotsAmountChanged", 1);
    }

    private void OnDisable()
    {
    }

    public void UnlockCargoManager()
    {
        // Requires both that the price is affordable and that the manager is not already owned.
        if (GameHandler.instance.CanBuy(GameHandler.instance.GameDataInHandler.CargoManagerPrice) && !GameHandler.instance.GameDataInHandler.CargoManager)
        {
            GameHandler.instance.AddToMoneyBalance(-GameHandler.instance.GameDataInHandler.CargoManagerPrice);
            GameHandler.instance.CargoManagerChange(true);
            GameUI.instance.cargoRallyBtn.interactable = false;
            GameUI.instance.unlockCargoManager.gameObject.SetActive(false);
            GameUI.instance.cargoManagerImage.gameObject.SetActive(true);
            AudioHandler.instance.PlayOtherClickSfx();
            // A trip already in progress reads CargoManager again at the end of its do-while, so
            // it keeps looping on its own; a second coroutine would move the same ship at the same
            // time.
            if (!checkCR)
            {
                StartCoroutine(AnimateCargoShip());
            }
        }
        else
        {
            GameUI.instance.ShowNotEnoughGold();
        }
    }

    /// <summary>
    /// Buys one upgrade of cargoShipLevelIncrement levels, refusing any step that would go past the
    /// final BonusGiverCargo threshold.
    /// </summary>
    public void UpgradeCargoShip()
    {
        AudioHandler.instance.PlayOtherClickSfx();
        // Read before UpgradeCargo raises the level, so the amount deducted is the price shown for
        // the step being bought.
        double levelPrice = GameHandler.instance.NextCargoCost;
        // The check uses strictly greater, so a step that lands exactly on the last threshold is
        // allowed.
        if (GameHandler.instance.GameDataInHandler.CargoLevel + GameHandler.instance.cargoShipLevelIncrement > GameHandler.instance.GameDataInHandler.BonusGiverCargo[GameHandler.instance.GameDataInHandler.BonusGiverCargo.Length - 1])
        {
            Debug.Log("Max LEVEL");
            UpdateCargoUpgradeUI();
            return;
        }

        if (GameHandler.instance.CanBuy(levelPrice))
        {
            UpgradeCargo();
            GameHandler.instance.AddToMoneyBalance(-levelPrice);
        }
        else
        {
            GameUI.instance.ShowNotEnoughGold();
        }
    }

    /// <summary>
    /// Raises the level by the selected step and moves the bonus index past every BonusGiverCargo
    /// threshold the new level now reaches. Then it adds the precomputed stat deltas.
    /// </summary>
    public void UpgradeCargo()
    {
        GameHandler.instance.AddCargoLevel(GameHandler.instance.cargoShipLevelIncrement);
        // Only a new level at or above the threshold at the current index can move the index.
        if (GameHandler.instance.GameDataInHandler.CargoLevel >= GameHandler.instance.GameDataInHandler.BonusGiverCargo[GameHandler.instance.GameDataInHandler.BonusGivingLevelIndexCargo])
        {
            int thresholdsReached = 0;
            // Counts thresholds from the current index that the new level has reached.
            // Example: thresholds [10, 25, 50] at index 0 with a new level of 25 count 2, so the
            // index moves to 2.
            for (int i = GameHandler.instance.GameDataInHandler.BonusGivingLevelIndexCargo; i < GameHandler.instance.GameDataInHandler.BonusGiverCargo.Length; i++)
            {
                if (GameHandler.instance.GameDataInHandler.CargoLevel >= GameHandler.instance.GameDataInHandler.BonusGiverCargo[i])
                {
                    thresholdsReached++;
                }
            }

            if (thresholdsReached == 0)
            {
                thresholdsReached = 1;
            }

            // The index advances only if it stays inside the array. Example: thresholds [10, 25,
            // 50] at index 1 with a new level of 50 count 2, and 3 is not below the length of 3,
            // so the index stays at 1 and never points past the last entry, which
            // UpdateCargoUpgradeUI reads directly.
            if (GameHandler.instance.GameDataInHandler.BonusGiverCargo.Length > GameHandler.instance.GameDataInHandler.BonusGivingLevelIndexCargo + thresholdsReached)
                GameHandler.instance.AddCargoBonusGivingLevelIndex(thresholdsReached);
        }
        // These deltas come from the latest UpdateCargoUpgradeUI call, so they fit this step only
        // if that call saw the same level and cargoShipLevelIncrement.
        GameHandler.instance.AddCargoLoadSpeed(addCargoLoadSpeed);
        GameHandler.instance.AddCargoSpeed(addCargoSpeed);
        GameHandler.instance.AddCargoTransfer(addCargoTransferAmount);
        // The refresh computes the deltas for the next step from the new level.
        UpdateCargoUpgradeUI();
    }

    /// <summary>
    /// Maps button code 1, 2, 3 or 4 to xWhatCargo 1, 10, 50 or 999 and shows only the matching
    /// indicator. Any other code leaves everything unchanged but still plays the sound and
    /// refreshes. Only xWhatCargo is written here, not cargoShipLevelIncrement.
    /// </summary>
    public void CargoXWhat(int i)
    {
        AudioHandler.instance.PlayxChangeSfx();
        if (i == 1)//1x
        {
            GameHandler.instance.xWhatCargo = 1;
            GameUI.instance.x10CargoBtn.SetActive(false);
            GameUI.instance.x50CargoBtn.SetActive(false);
            GameUI.instance.xMaxCargoBtn.SetActive(false);
            GameUI.instance.x1CargoBtn.SetActive(true);
        }
        else if (i == 2)//10x
        {
            GameHandler.instance.xWhatCargo = 10;
            GameUI.instance.x10CargoBtn.SetActive(true);
            GameUI.instance.x50CargoBtn.SetActive(false);
            GameUI.instance.xMaxCargoBtn.SetActive(false);
            GameUI.instance.x1CargoBtn.SetActive(false);
        }
        else if (i == 3)//50x
        {
            GameHandler.instance.xWhatCargo = 50;
            GameUI.instance.x10CargoBtn.SetActive(false);
            GameUI.instance.x50CargoBtn.SetActive(true);
            GameUI.instance.xMaxCargoBtn.SetActive(false);
            GameUI.instance.x1CargoBtn.SetActive(false);
        }
        else if (i == 4)//max
        {
            GameHandler.instance.xWhatCargo = 999;
            GameUI.instance.x10CargoBtn.SetActive(false);
            GameUI.instance.x50CargoBtn.SetActive(false);
            GameUI.instance.xMaxCargoBtn.SetActive(true);
            GameUI.instance.x1CargoBtn.SetActive(false);
        }
        UpdateCargoUpgradeUI();
    }

    /// <summary>
    /// Refreshes current stats, price, progress toward the next bonus and the projected gains of
    /// the next step, and stores those gains in the add* fields that UpgradeCargo later applies.
    /// </summary>
    public void UpdateCargoUpgradeUI()
    {

        double price = GameHandler.instance.NextCargoCost;

        double loadingSpeedDouble, capacityofCargoShip, speedofCargoshipDouble, transferPerSecond;

        double roundTripTime = 0;

        

        // Counts businesses owning at least one unit; the trip-time formula scales its per-row
        // terms by this count minus one.
        int ownedBusinesses = 0;
        foreach (BusinessHandler bh in GameHandler.instance.businessHandlers)
        {
            if (bh.BusinessInfo.BusinessCount > 0)
            {
                ownedBusinesses++;
            }
        }

        // Round-trip time is twice the time to fill the hold plus travel terms, each divided by
        // CargoSpeed, with the whole sum divided by DoubleCargoSpeed. Example: capacity 100, load
        // speed 10, speed 1, one business and DoubleCargoSpeed 1 give 20 + 16.575 = 36.575 s. With
        // no owned businesses the per-row terms become negative.
        roundTripTime = (GameHandler.instance.GameDataInHandler.CargoTransferAmount / GameHandler.instance.GameDataInHandler.CargoLoadSpeed * 2
        + 4.305f / GameHandler.instance.GameDataInHandler.CargoSpeed * (ownedBusinesses - 1)
        + 2.625f / GameHandler.instance.GameDataInHandler.CargoSpeed
        + 3.6f / GameHandler.instance.GameDataInHandler.CargoSpeed
        + 2.1f / GameHandler.instance.GameDataInHandler.CargoSpeed
        + 8.25f / GameHandler.instance.GameDataInHandler.CargoSpeed
        + 1.5f * (0.8f * (ownedBusinesses - 1)) / GameHandler.instance.GameDataInHandler.CargoSpeed)
        / GameHandler.instance.GameDataInHandler.DoubleCargoSpeed;

        capacityofCargoShip = GameHandler.instance.GameDataInHandler.CargoTransferAmount;
        loadingSpeedDouble = GameHandler.instance.GameDataInHandler.CargoLoadSpeed * GameHandler.instance.GameDataInHandler.DoubleCargoSpeed;
        speedofCargoshipDouble = GameHandler.instance.GameDataInHandler.CargoSpeed * GameHandler.instance.GameDataInHandler.DoubleCargoSpeed;
        // Because roundTripTime is already divided by DoubleCargoSpeed, this rate includes that
        // multiplier; in the example above it is 100 / 36.575, about 2.73 per second.
        transferPerSecond = GameHandler.instance.GameDataInHandler.CargoTransferAmount / roundTripTime;

        GameUI.instance.loadCapTxt.text = MoneyFormat.Default(capacityofCargoShip);
        cargoText.text = MoneyFormat.Default(System.Math.Round(GameHandler.instance.TakenCargo));
        GameUI.instance.loadingSpeedTxt.text = MoneyFormat.Default(loadingSpeedDouble) + "/s";
        GameUI.instance.cargoSpeedTxt.text = MoneyFormat.Default(speedofCargoshipDouble);
        GameUI.instance.totalTransferTxt.text = MoneyFormat.Default(transferPerSecond) + "/s";

        // for xWhat
        GameUI.instance.cargoBuyxWhatTxt.text = LocalizationManager.instace.TranslateDynamicText("Dynamic.LevelUp") + " x" + GameHandler.instance.cargoShipLevelIncrement;

        GameUI.instance.cargoCurrentLevel.text = LocalizationManager.instace.TranslateDynamicText("Dynamic.Level", ": " + GameHandler.instance.GameDataInHandler.CargoLevel);
        // UpgradeCargo keeps the index inside the array, so reading this entry directly is in
        // range.
        GameUI.instance.cargoUpgradePanelProgressTxt.text = LocalizationManager.instace.TranslateDynamicText("Dynamic.NextBoost", " " + GameHandler.instance.GameDataInHandler.BonusGiverCargo[GameHandler.instance.GameDataInHandler.BonusGivingLevelIndexCargo].ToString());
        if (GameHandler.instance.GameDataInHandler.BonusGivingLevelIndexCargo > 0)
        {
            // Fills the bar by progress between the previous and the current threshold. Example:
            // thresholds [10, 25] at index 1 with level 16 give (16 - 10) / 15 = 0.4. The cast on
            // the numerator makes the division fractional if the fields are integers.
            GameUI.instance.cargoUpgradePanelProgressBar.fillAmount = (float)(GameHandler.instance.GameDataInHandler.CargoLevel - GameHandler.instance.GameDataInHandler.BonusGiverCargo[GameHandler.instance.GameDataInHandler.BonusGivingLevelIndexCargo - 1]) / (GameHandler.instance.GameDataInHandler.BonusGiverCargo[GameHandler.instance.GameDataInHandler.BonusGivingLevelIndexCargo] - GameHandler.instance.GameDataInHandler.BonusGiverCargo[GameHandler.instance.GameDataInHandler.BonusGivingLevelIndexCargo - 1]);
        }
        else
        {
            // With no previous threshold, progress counts from zero: level 4 toward 10 gives 0.4.
            GameUI.instance.cargoUpgradePanelProgressBar.fillAmount = (float)GameHandler.instance.GameDataInHandler.CargoLevel / GameHandler.instance.GameDataInHandler.BonusGiverCargo[GameHandler.instance.GameDataInHandler.BonusGivingLevelIndexCargo];
        }

        // At or above the last threshold the panel shows Max and returns before the deltas are
        // recomputed, so the add* fields keep their values from the previous refresh.
        if (GameHandler.instance.GameDataInHandler.CargoLevel >= GameHandler.instance.GameDataInHandler.BonusGiverCargo[GameHandler.instance.GameDataInHandler.BonusGiverCargo.Length - 1])
        {
            GameUI.instance.cargoUpgradeBtn.gameObject.SetActive(false);
            GameUI.instance.cargoUpgradeBtnTxt.gameObject.SetActive(false);
            GameUI.instance.rewardCargoBtn.SetActive(false);
            GameUI.instance.nextCargoSpeedTxt.text = LocalizationManager.instace.TranslateDynamicText("Dynamic.Max");
            GameUI.instance.nextLoadCapTxt.text = LocalizationManager.instace.TranslateDynamicText("Dynamic.Max");
            GameUI.instance.nextLoadingSpeedTxt.text = LocalizationManager.instace.TranslateDynamicText("Dynamic.Max");
            GameUI.instance.nextTotalTransferTxt.text = LocalizationManager.instace.TranslateDynamicText("Dynamic.Max");
            GameUI.instance.cargoUpgradePanelProgressTxt.text = LocalizationManager.instace.TranslateDynamicText("Dynamic.Max");
            return;
        }

        // In the rewarded branch, affordability is judged by the single-level price rather than by
        // the price of the selected step.
        bool canBuy = GameHandler.instance.CanBuy(GameHandler.instance.FirstLevelPriceCargo());
        if (GameHandler.instance.rewardedVersion)
        {
            if (canBuy)
            {
                GameUI.instance.rewardCargoBtn.SetActive(false);
                GameUI.instance.cargoUpgradeBtn.gameObject.SetActive(true);
                GameUI.instance.cargoUpgradeBtnTxt.color = Color.white;
            }
            else
            {
                GameUI.instance.rewardCargoBtn.SetActive(true);
                GameUI.instance.cargoUpgradeBtn.gameObject.SetActive(false);
                GameUI.instance.cargoUpgradeBtnTxt.color = new Color32(255, 0, 7, 255);
                GameHandler.instance.xWhatCargo = 1;
                GameUI.instance.x10CargoBtn.SetActive(false);
                GameUI.instance.x50CargoBtn.SetActive(false);
                GameUI.instance.xMaxCargoBtn.SetActive(false);
                GameUI.instance.x1CargoBtn.SetActive(true);
                price = GameHandler.instance.FirstLevelPriceCargo();
                // When one level is unaffordable the step is forced back to 1, so the deltas below
                // and any following upgrade cover a single level.
                GameHandler.instance.cargoShipLevelIncrement = 1;
            }
        }
        else
        {
            // Outside the rewarded branch only the button tint changes, and only while the button
            // is visible.
            if (GameHandler.instance.CanBuy(price))
            {
                if (GameUI.instance.cargoUpgradeBtn.gameObject.activeSelf)
                {
                    GameUI.instance.cargoUpgradeBtn.GetComponent<Image>().color = Color.white;
                }
            }
            else
            {
                if (GameUI.instance.cargoUpgradeBtn.gameObject.activeSelf)
                {
                    GameUI.instance.cargoUpgradeBtn.GetComponent<Image>().color = Color.grey;
                }
            }
        }
        GameUI.instance.cargoUpgradeBtnTxt.text = MoneyFormat.Default(System.Math.Round(price));

        double newTransferAmount = 0;
        double newloadingSpeed = 0;
        double newShipSpeed = 0;
        double transferPerSecondGain = 0;

        // Projection: capacity and load speed are multiplied by their per-level multipliers once
        // per level, and ship speed gains its per-level amount additively.
        newTransferAmount = GameHandler.instance.GameDataInHandler.CargoTransferAmount;
        newloadingSpeed = GameHandler.instance.GameDataInHandler.CargoLoadSpeed;
        newShipSpeed = GameHandler.instance.GameDataInHandler.CargoSpeed;

        // The x1 branch applies one level whatever cargoShipLevelIncrement holds; the other
        // branches apply cargoShipLevelIncrement levels. Example: capacity 100 with multiplier 1.1
        // over 10 levels gives about 259.37.
        if (GameHandler.instance.xWhatCargo == 1)
        {
            newTransferAmount *= GameHandler.instance.GameDataInHandler.CargoTransferAmountMultiplier;
            newloadingSpeed *= GameHandler.instance.GameDataInHandler.CargoLoadSpeedMultiplier;
            newShipSpeed += GameHandler.instance.GameDataInHandler.CargoSpeedMultiplier;
        }
        else
        if (GameHandler.instance.xWhatCargo == 10)
        {
            for (int j = 0; j < GameHandler.instance.cargoShipLevelIncrement; j++)
            {
                newTransferAmount *= GameHandler.instance.GameDataInHandler.CargoTransferAmountMultiplier;
                newloadingSpeed *= GameHandler.instance.GameDataInHandler.CargoLoadSpeedMultiplier;
                newShipSpeed += GameHandler.instance.GameDataInHandler.CargoSpeedMultiplier;
            }
        }
        else
        if (GameHandler.instance.xWhatCargo == 50)
        {
            for (int j = 0; j < GameHandler.instance.cargoShipLevelIncrement; j++)
            {
                newTransferAmount *= GameHandler.instance.GameDataInHandler.CargoTransferAmountMultiplier;
                newloadingSpeed *= GameHandler.instance.GameDataInHandler.CargoLoadSpeedMultiplier;
                newShipSpeed += GameHandler.instance.GameDataInHandler.CargoSpeedMultiplier;
            }
        }
        else
        {
            for (int j = 0; j < GameHandler.instance.cargoShipLevelIncrement; j++)
            {
                newTransferAmount *= GameHandler.instance.GameDataInHandler.CargoTransferAmountMultiplier;
                newloadingSpeed *= GameHandler.instance.GameDataInHandler.CargoLoadSpeedMultiplier;
                newShipSpeed += GameHandler.instance.GameDataInHandler.CargoSpeedMultiplier;
            }
        }
       
        // If the step reaches at least one threshold, each threshold reached doubles capacity and
        // load speed. A level equal to a threshold counts, as in UpgradeCargo.
        if (GameHandler.instance.GameDataInHandler.CargoLevel + GameHandler.instance.cargoShipLevelIncrement >= GameHandler.instance.GameDataInHandler.BonusGiverCargo[GameHandler.instance.GameDataInHandler.BonusGivingLevelIndexCargo])
        {
            // Counts thresholds from the current index that level + step reaches. Example: level
            // 20, step 10, thresholds [25, 50] at index 0 give 1, so the bonus factor is 2.
            int thresholdsReached = 0;
            for (int i = GameHandler.instance.GameDataInHandler.BonusGivingLevelIndexCargo; i < GameHandler.instance.GameDataInHandler.BonusGiverCargo.Length; i++)
            {
                if (GameHandler.instance.GameDataInHandler.CargoLevel + GameHandler.instance.cargoShipLevelIncrement >= GameHandler.instance.GameDataInHandler.BonusGiverCargo[i])
                {
                    thresholdsReached++;
                }
            }

            if (thresholdsReached == 0)
            {
                thresholdsReached = 1;
            }

            // The projected rate uses the values before the bonus in its trip time, multiplies the
            // rate by 2^n, and subtracts the current rate with DoubleCargoSpeed removed, so the
            // gain is in unmultiplied units until it is displayed.
            transferPerSecondGain = newTransferAmount / (newTransferAmount / newloadingSpeed * 2
                    + 4.305f / newShipSpeed * (ownedBusinesses - 1)
                    + 2.625f / newShipSpeed
                    + 3.6f / newShipSpeed
                    + 2.1f / newShipSpeed
                    + 8.25f / newShipSpeed
                    + 1.5f * (0.8f * (ownedBusinesses - 1)) / newShipSpeed) * Mathf.Pow(2, thresholdsReached) - transferPerSecond / GameHandler.instance.GameDataInHandler.DoubleCargoSpeed;

            // Applied after the rate is computed so that the stored deltas include the bonus.
            // Example: load speed 10 projected to 12 with one threshold becomes 24, a delta of 14.
            newloadingSpeed *= Mathf.Pow(2, thresholdsReached);
            newTransferAmount *= Mathf.Pow(2, thresholdsReached);
            
            addCargoLoadSpeed = (float)newloadingSpeed - GameHandler.instance.GameDataInHandler.CargoLoadSpeed;
            addCargoSpeed = (float)newShipSpeed - GameHandler.instance.GameDataInHandler.CargoSpeed;
            addCargoTransferAmount = newTransferAmount - GameHandler.instance.GameDataInHandler.CargoTransferAmount;
        }
        else
        {
            // No threshold is reached, so the projection carries no doubling factor.
            transferPerSecondGain = newTransferAmount / (newTransferAmount / newloadingSpeed * 2
                    + 4.305f / newShipSpeed * (ownedBusinesses - 1)
                    + 2.625f / newShipSpeed
                    + 3.6f / newShipSpeed
                    + 2.1f / newShipSpeed
                    + 8.25f / newShipSpeed
                    + 1.5f * (0.8f * (ownedBusinesses - 1)) / newShipSpeed) - transferPerSecond / GameHandler.instance.GameDataInHandler.DoubleCargoSpeed;

            addCargoLoadSpeed = (float)newloadingSpeed - GameHandler.instance.GameDataInHandler.CargoLoadSpeed;
            addCargoSpeed = (float)newShipSpeed - GameHandler.instance.GameDataInHandler.CargoSpeed;
            addCargoTransferAmount = newTransferAmount - GameHandler.instance.GameDataInHandler.CargoTransferAmount;
        }

        // Every "next" value but the capacity is shown scaled by DoubleCargoSpeed, matching how the
        // current values are displayed.
        GameUI.instance.nextLoadCapTxt.text = "+" + MoneyFormat.Default(addCargoTransferAmount);
        GameUI.instance.nextLoadingSpeedTxt.text = "+" + MoneyFormat.Default(addCargoLoadSpeed * GameHandler.instance.GameDataInHandler.DoubleCargoSpeed) + "/s";
        GameUI.instance.nextTotalTransferTxt.text = "+" + MoneyFormat.Default(transferPerSecondGain * GameHandler.instance.GameDataInHandler.DoubleCargoSpeed) + "/s";
        GameUI.instance.nextCargoSpeedTxt.text = "+" + MoneyFormat.Default(addCargoSpeed * GameHandler.instance.GameDataInHandler.DoubleCargoSpeed);

    }

    /// <summary>
    /// Refreshing first makes the panel open with numbers and deltas for the current level and
    /// step.
    /// </summary>
    public void OpenCargoShop()
    {
        UpdateCargoUpgradeUI();
        GameUI.instance.ShipShopButtonClick();
    }

    /// <summary>
    /// Starts one manual trip, but only if the planet has minerals and at least one business holds
    /// a bot.
    /// </summary>
    public void CargoCollectBots()
    {
        if (GameHandler.instance.GameDataInHandler.MineralsLeftInPlanet <= 0)
        {
            Debug.Log("PLANET HAS NO MINERALS!!!");
            return;
        }



        if (!ThereIsSomethingProduced())
        {
            Debug.Log("NO BOTS IN BUSINESSES!!!");
            return;
        }
        if (!GameHandler.instance.GameDataInHandler.TutorialWatched)
        {
            // While the tutorial is unwatched, this needs an active object tagged "tutorial" that
            // carries a Tutorial component.
            Tutorial t = GameObject.FindGameObjectWithTag("tutorial").GetComponent<Tutorial>();
            t.cargoClicked = true;
        }
        // Disabling the ship's button stops further clicks from starting a second coroutine; the
        // trip enables it again at its end when there is no manager.
        cargoShip.GetComponent<Button>().enabled = false;
        StartCoroutine(AnimateCargoShip());
    }

    /// <summary>
    /// Returns true at the first business with one or more produced bots, and false for an empty
    /// list.
    /// </summary>
    private bool ThereIsSomethingProduced()
    {
        bool thereIsSomething = false;
        for (int i = 0; i < GameHandler.instance.businessHandlers.Length; i++)
        {
            if (GameHandler.instance.businessHandlers[i].BusinessInfo.BotsProduced >= 1)
            {
                thereIsSomething = true;
                break;
            }
        }
        return thereIsSomething;
    }

    IEnumerator AnimateCargoShip()
    {
        // Each pass is one trip down the rows; the loop repeats while the manager is owned, so a
        // manual trip runs a single pass.
        do
        {
            // Yielding first makes a manager pass with nothing to do wait a frame, instead of
            // looping forever within one frame.
            yield return null;
            float yAxis = cargoShip.anchoredPosition.y;
            // Needs at least one business handler, since row 0 is read before any check.
            float businessRowY = GameHandler.instance.businessHandlers[0].gameObject.GetComponent<RectTransform>().anchoredPosition.y;
            bool lastBus = false;
            checkCR = true;
            int boxes = 1;

            if (GameHandler.instance.GameDataInHandler.MineralsLeftInPlanet > 0)
            {
                // Trip durations below scale as proportionSpeed / DoubleCargoSpeed. Example:
                // CargoSpeed 3 and DoubleCargoSpeed 2 give proportionSpeed 0.5 and an animator
                // speed of 4.
                float proportionSpeed = 1.5f / GameHandler.instance.GameDataInHandler.CargoSpeed;
                cargoShip.GetComponent<Animator>().speed = GameHandler.instance.GameDataInHandler.DoubleCargoSpeed / proportionSpeed;
                for (int i = 0; i < GameHandler.instance.businessHandlers.Length; i++)
                {

                    // A row is visited only if it holds bots and the hold is not full; rows are
                    // visited in array order.
                    if (GameHandler.instance.businessHandlers[i].BusinessInfo.BotsProduced >= 1 && GameHandler.instance.GameDataInHandler.CargoTransferAmount > GameHandler.instance.TakenCargo)
                    {
                        cargoShip.GetComponent<Animator>().SetBool("fly", true);
                        businessRowY = GameHandler.instance.businessHandlers[i].gameObject.GetComponent<RectTransform>().anchoredPosition.y;

                        // The ship moves down by CargoSpeed × DoubleCargoSpeed units per physics
                        // step until its y drops below the row's y, so its speed follows the fixed
                        // timestep, not the frame rate.
                        while (cargoShip.anchoredPosition.y >= businessRowY)
                        {
                            yield return new WaitForFixedUpdate();
                            yAxis -= GameHandler.instance.GameDataInHandler.CargoSpeed * GameHandler.instance.GameDataInHandler.DoubleCargoSpeed;
                            cargoShip.anchoredPosition = new Vector2(cargoShip.anchoredPosition.x, yAxis);
                        }

                        // If all of this business's bots fit, take them all. Otherwise take only the
                        // free space and leave the remainder behind.
                        if (GameHandler.instance.GameDataInHandler.CargoTransferAmount - GameHandler.instance.TakenCargo >= GameHandler.instance.businessHandlers[i].BusinessInfo.BotsProduced)
                        {
                            cargoShip.GetComponent<Animator>().SetBool("fly", false);
                            // The loading wait equals bots divided by the effective load rate.
                            // Example: 30 bots at load speed 10 with DoubleCargoSpeed 1 wait 3 s.
                            yield return new WaitForSeconds((float)GameHandler.instance.businessHandlers[i].BusinessInfo.BotsProduced / (GameHandler.instance.GameDataInHandler.CargoLoadSpeed * GameHandler.instance.GameDataInHandler.DoubleCargoSpeed));
                            // Bots made during the wait are taken only as far as the free space
                            // goes, which leaves the ship exactly full; the rest stay for the next run.
                            double free = GameHandler.instance.GameDataInHandler.CargoTransferAmount - GameHandler.instance.TakenCargo;
                            double taken = System.Math.Min(GameHandler.instance.businessHandlers[i].BusinessInfo.BotsProduced, free);
                            GameHandler.instance.businessHandlers[i].AddBotsProduced(-taken);
                            if (taken < free) GameHandler.instance.AddTakenCargo(taken); else GameHandler.instance.SetTakenCargo(GameHandler.instance.GameDataInHandler.CargoTransferAmount);
                        }
                        else
                        {
                            cargoShip.GetComponent<Animator>().SetBool("fly", false);
                            // The free space (capacity - TakenCargo) is read again after the wait
                            // and taken from the business; the cargo is then set to exactly
                            // capacity, as a sum of the two could miss it by a rounding step and
                            // stall the run.
                            double capacity = GameHandler.instance.GameDataInHandler.CargoTransferAmount;
                            // The wait lasts as long as filling the remaining space at the
                            // effective load rate.
                            yield return new WaitForSeconds((float)(capacity - GameHandler.instance.TakenCargo) / (GameHandler.instance.GameDataInHandler.CargoLoadSpeed * GameHandler.instance.GameDataInHandler.DoubleCargoSpeed));
                            GameHandler.instance.businessHandlers[i].AddBotsProduced(-(capacity - GameHandler.instance.TakenCargo));
                            GameHandler.instance.SetTakenCargo(capacity);
                        }

                        // Chooses the number of boxes from the fill ratio: below 30% one, below
                        // 60% two, below 90% three, otherwise four. Example: 45 of 100 shows two.
                        // The box count also sets how many planet boxes appear and how the unload
                        // is split.
                        if(GameHandler.instance.TakenCargo / GameHandler.instance.GameDataInHandler.CargoTransferAmount < 0.30f)
                        {
                            cargoBoxes[0].SetActive(true);
                            cargoBoxes[1].SetActive(false);
                            cargoBoxes[2].SetActive(false);
                            cargoBoxes[3].SetActive(false);
                            boxes = 1;
                        }
                        else
                        if (GameHandler.instance.TakenCargo / GameHandler.instance.GameDataInHandler.CargoTransferAmount < 0.60f)
                        {
                            cargoBoxes[0].SetActive(true);
                            cargoBoxes[1].SetActive(true);
                            cargoBoxes[2].SetActive(false);
                            cargoBoxes[3].SetActive(false);
                            boxes = 2;
                        }
                        else
                        if (GameHandler.instance.TakenCargo / GameHandler.instance.GameDataInHandler.CargoTransferAmount < 0.90f)
                        {
                            cargoBoxes[0].SetActive(true);
                            cargoBoxes[1].SetActive(true);
                            cargoBoxes[2].SetActive(true);
                            cargoBoxes[3].SetActive(false);
                            boxes = 3;
                        }
                        else
                        {
                            cargoBoxes[0].SetActive(true);
                            cargoBoxes[1].SetActive(true);
                            cargoBoxes[2].SetActive(true);
                            cargoBoxes[3].SetActive(true);
                            boxes = 4;
                        }

                        cargoText.text = MoneyFormat.Default(System.Math.Round(GameHandler.instance.TakenCargo));
                    }

                    // The ship leaves the column only when this row is empty or the hold is
                    // exactly full; SetTakenCargo to capacity above makes the equality test hold.
                    if (GameHandler.instance.businessHandlers[i].BusinessInfo.BotsProduced == 0 || GameHandler.instance.GameDataInHandler.CargoTransferAmount == GameHandler.instance.TakenCargo)
                    {
                        
                        // With nothing loaded yet, the ship keeps scanning the later rows.
                        if (GameHandler.instance.TakenCargo != 0)
                        {
                            //check for last bus
                            if (GameHandler.instance.GameDataInHandler.CargoTransferAmount > GameHandler.instance.TakenCargo)
                            {
                                // Marks this as the last stop if no later row holds a bot; the
                                // first later row with bots clears the flag and ends the search.
                                for (int c = i + 1; c < GameHandler.instance.businessHandlers.Length; c++)
                                {
                                    if (GameHandler.instance.businessHandlers[c].BusinessInfo.BotsProduced >= 1)
                                    {
                                        lastBus = false;
                                        break;
                                    }
                                    else
                                    {
                                        lastBus = true;
                                    }

                                }

                                // On the final row the search loop has no iterations, so the flag
                                // is set here.
                                if (i == GameHandler.instance.businessHandlers.Length - 1)
                                {
                                    lastBus = true;
                                }
                            }
                            else
                            {
                                lastBus = true;
                            }

                            if (lastBus)
                            {
                                cargoShip.GetComponent<Animator>().SetBool("fly", false);
                                // The ship starts each trip at 180 degrees and turns by CargoSpeed
                                // × DoubleCargoSpeed degrees per physics step until z wraps past
                                // 360 to below 180. Example: steps of 5 degrees take 36 steps.
                                while (cargoShip.transform.eulerAngles.z >= 180)
                                {
                                    yield return new WaitForFixedUpdate();
                                    cargoShip.transform.Rotate(Vector3.forward, GameHandler.instance.GameDataInHandler.CargoSpeed * GameHandler.instance.GameDataInHandler.DoubleCargoSpeed);
                                }
                                cargoShip.GetComponent<Animator>().SetBool("fly", true);
                                // iTween interpolates the Vector2 at the given speed and calls
                                // MoveGuiElement on this object on each update to move the ship.
                                iTween.ValueTo(cargoShip.gameObject,
                                iTween.Hash("from", cargoShip.anchoredPosition,
                                            "to", stop1.anchoredPosition,
                                           "speed", 300f / proportionSpeed * GameHandler.instance.GameDataInHandler.DoubleCargoSpeed,
                                     "easeType", "easeInExpo",
                                      "onupdatetarget", this.gameObject,
                                    "onupdate", "MoveGuiElement"
                                ))
                                ;
                                // The coroutine polls until the ship is within 5 units below
                                // stop1, because the tween gives no completion signal here.
                                while (cargoShip.anchoredPosition.y < stop1.anchoredPosition.y - 5)
                                {
                                    yield return null;
                                }
                                cargoShip.GetComponent<Animator>().SetTrigger("shrink");
                                // The tween time matches the wait that follows, so the ship
                                // reaches the portal just as the wait ends. Example:
                                // proportionSpeed 0.5 and DoubleCargoSpeed 2 give 0.25 s.
                                iTween.ValueTo(cargoShip.gameObject,
                                iTween.Hash("from", cargoShip.anchoredPosition,
                                            "to", portal.anchoredPosition,
                                            "time", 1f * proportionSpeed / GameHandler.instance.GameDataInHandler.DoubleCargoSpeed,
                                     "easeType", "easeInExpo",
                                      "onupdatetarget", this.gameObject,
                                    "onupdate", "MoveGuiElement"
                                ))
                                ;
                                portalAnimator.SetTrigger("shine");
                                portalAnimator.speed = GameHandler.instance.GameDataInHandler.DoubleCargoSpeed / proportionSpeed;
                                yield return new WaitForSeconds(1f * proportionSpeed / GameHandler.instance.GameDataInHandler.DoubleCargoSpeed);
                                // The ship's hold disappears and the same number of boxes appears
                                // at the planet.
                                cargoShip.GetComponent<Animator>().SetBool("fly", false);
                                cargoImage.enabled = false;
                                cargoText.enabled = false;
                                foreach (GameObject g in cargoBoxes)
                                {
                                    g.SetActive(false);
                                }

                                for (int y = 0; y < boxes; y++)
                                {
                                    cargoPlanetBoxes[y].SetActive(true);
                                }

                                bool waitedForMinerals = false;
                                // Delivery pauses while the planet has no minerals, then waits one
                                // more second so that the resume does not happen at once.
                                while (GameHandler.instance.GameDataInHandler.MineralsLeftInPlanet <= 0)
                                {
                                    yield return null;
                                    waitedForMinerals = true;
                                }

                                if (waitedForMinerals)
                                {
                                    yield return new WaitForSeconds(1f);
                                }

                                cargoIsNearBase = true;

                                planetCargoShip.SetTrigger("GoToBase");
                                planetCargoShip.speed = GameHandler.instance.GameDataInHandler.DoubleCargoSpeed / proportionSpeed;
                                yield return new WaitForSeconds(2f * proportionSpeed / GameHandler.instance.GameDataInHandler.DoubleCargoSpeed);

                                // Each active box waits TakenCargo / rate / boxes and adds
                                // TakenCargo / boxes, so the whole unload takes one full load time
                                // and adds exactly TakenCargo. Example: 90 cargo, 3 boxes and rate
                                // 30 give 1 s and 30 bots per box.
                                foreach (GameObject plCarg in cargoPlanetBoxes)
                                {
                                    if (plCarg.activeSelf)
                                    {
                                        yield return new WaitForSeconds((float)(GameHandler.instance.TakenCargo / (GameHandler.instance.GameDataInHandler.CargoLoadSpeed * GameHandler.instance.GameDataInHandler.DoubleCargoSpeed)) / boxes);
                                        plCarg.SetActive(false);

                                        GameHandler.instance.AddBotsToPlanet(GameHandler.instance.TakenCargo / boxes);
                                        GameUI.instance.UpdatePlanetUI();
                                    }
                                }

                                // Adds one active bot, then lets BotsAmountChanged clamp the count
                                // and update the visible bots.
                                GameHandler.instance.AddActiveBots(1);
                                BotsAmountChanged();
                                // The load is cleared only after the whole unload, because the
                                // per-box amounts above read TakenCargo.
                                GameHandler.instance.SetTakenCargo(0);
                                planetCargoShip.SetTrigger("LeaveBase");
                                yield return new WaitForSeconds(2.5f * proportionSpeed / GameHandler.instance.GameDataInHandler.DoubleCargoSpeed);
                                cargoIsNearBase = false;
                                cargoText.text = MoneyFormat.Default(System.Math.Round(GameHandler.instance.TakenCargo));
                                // The ship is reset to 180 degrees and placed 25 units below the
                                // portal, the starting pose that the turn loop above expects.
                                cargoShip.transform.eulerAngles = new Vector3(0, 0, 180);
                                yAxis = portal.anchoredPosition.y - 25;
                                cargoShip.anchoredPosition = new Vector2(cargoShip.anchoredPosition.x, yAxis);
                                cargoText.enabled = true;
                                cargoImage.enabled = true;
                                cargoShip.GetComponent<Animator>().SetBool("fly", true);

                                // In this descent the position is set before it is decremented,
                                // unlike the row descent.
                                while (cargoShip.anchoredPosition.y >= stop2.anchoredPosition.y)
                                {
                                    yield return new WaitForFixedUpdate();
                                    cargoShip.anchoredPosition = new Vector2(cargoShip.anchoredPosition.x, yAxis);
                                    yAxis -= GameHandler.instance.GameDataInHandler.CargoSpeed * GameHandler.instance.GameDataInHandler.DoubleCargoSpeed;
                                }

                                // Without a manager the ship waits idle and its button is enabled
                                // again for the next manual trip.
                                if (!GameHandler.instance.GameDataInHandler.CargoManager)
                                {
                                    cargoShip.GetComponent<Animator>().SetBool("fly", false);
                                    cargoShip.GetComponent<Button>().enabled = true;
                                }
                                checkCR = false;
                                // Leaves the row loop once the delivery is done; the do-while
                                // condition then decides whether another trip starts.
                                break;
                            }
                        }
                        else
                        {
                            cargoShip.GetComponent<Animator>().SetBool("fly", false);
                        }
                    }
                    else
                    {
                        cargoShip.GetComponent<Animator>().SetBool("fly", false);
                    }
                }
            }
            else
            {
                // With no minerals the ship idles; in manager mode the next pass checks again a
                // frame later.
                cargoShip.GetComponent<Animator>().SetBool("fly", false);
            }
        } while (GameHandler.instance.GameDataInHandler.CargoManager);
    }

    /// <summary>
    /// iTween calls this by its name from the onupdate parameters, so the name and the Vector2
    /// parameter must stay as they are.
    /// </summary>
    public void MoveGuiElement(Vector2 position)
    {
        cargoShip.anchoredPosition = position;
    }

    /// <summary>
    /// Clamps ActiveBots to both the bots array length and PlanetNr + 2, forces at least one while
    /// minerals remain, then shows that many bots. Example: PlanetNr 1, ActiveBots 5 and four bots
    /// give 4, then 3.
    /// </summary>
    public void BotsAmountChanged()
    {
        int maxActiveBots = GameHandler.instance.GameDataInHandler.PlanetNr + 2;

        if (GameHandler.instance.GameDataInHandler.ActiveBots > bots.Length)
        {
            GameHandler.instance.SetActiveBots(bots.Length);
        }

        if (GameHandler.instance.GameDataInHandler.ActiveBots > maxActiveBots)
        {
            GameHandler.instance.SetActiveBots(maxActiveBots);
        }
        if(GameHandler.instance.GameDataInHandler.MineralsLeftInPlanet > 0 && GameHandler.instance.GameDataInHandler.ActiveBots == 0)
        {
            GameHandler.instance.SetActiveBots(1);
        }


        // Bots at or beyond the count are not switched off here; only the empty-planet case below
        // hides them.
        for (int i = 0; i < GameHandler.instance.GameDataInHandler.ActiveBots; i++)
        {
            bots[i].SetActive(true);
        }

        // When the planet holds no bots, the count goes to zero and every bot is hidden,
        // overriding the minimum of one set above.
        if (GameHandler.instance.GameDataInHandler.BotsInPlanet == 0)
        {
            GameHandler.instance.SetActiveBots(0);
            foreach (GameObject b in bots)
            {
                b.SetActive(false);
            }
        }

        // With the planet manager owned and minerals left, each active planet bot animator is set
        // to dig.
        if (GameHandler.instance.GameDataInHandler.PlanetManager && GameHandler.instance.GameDataInHandler.MineralsLeftInPlanet > 0)
        {
            foreach (Animator b in Planets.instance.bots)
            {
                if (b.gameObject.activeInHierarchy)
                    b.SetBool("Dig", true);
            }
        }
    }
}
