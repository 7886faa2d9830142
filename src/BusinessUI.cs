/*
 * Drives the on-screen card and the shared upgrade panel for one factory, reading the
 * BusinessHandler on the same GameObject and the global GameHandler balance. Balance, load and
 * bot-count events call UpdateUI and UpdateBotsProduced, which lock or unlock buying, tint the
 * manager button and toggle an upgrade arrow. Opening the upgrade panel records this factory's Id
 * as the active window and rebinds the shared GameUI buttons to this instance. UpdateBuyButton and
 * UpdatePanelText then fill in prices and next-level gains. Purchases charge the balance through
 * GameHandler and refresh the level label and panel text afterwards.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using UnityEngine.Purchasing;



public class BusinessUI : MonoBehaviour
{

    public Text StoreCountText;
    public Button BuyBusinessButton;
    public Button UnlockManager;
    public Text HireManagerTxt;
    public Text LockedStorePrice;
    public Text LockedStoreName;
    public Text StoreBotsProduced;
    public GameObject PurchasedPanel;
    public GameObject PurchasePanel;
    public GameObject Manager;
    public GameObject Upgrade;
    public Image upgradeArrow;
    public Image hiredManager; 

    /// <summary>
    /// Public, but Awake overwrites it with the BusinessHandler found on this GameObject, so any
    /// value set in the Inspector is replaced.
    /// </summary>
    public BusinessHandler Business;
    /// <summary>
    /// The factory whose Id is one below this one, found in Start. It stays null until Start runs,
    /// and UpdateUI skips the buy-button lock while it is null.
    /// </summary>
    private BusinessHandler previousBusiness;

    #region NewRewarded

    /// <summary>
    /// Each subscription here is removed in OnDisable, so a disabled card neither refreshes nor
    /// leaves its handlers on the static events.
    /// </summary>
    private void OnEnable()
    {
        GameHandler.OnUpdateBalance += UpdateUI;
        BusinessHandler.OnUpdateBotsAmount += UpdateBotsProduced;
        PersistData.OnloadDataComplete += UpdateUI;
        
    }

    private void OnDisable()
    {
        GameHandler.OnUpdateBalance -= UpdateUI;
        BusinessHandler.OnUpdateBotsAmount -= UpdateBotsProduced;
        PersistData.OnloadDataComplete -= UpdateUI;
    }

    #endregion

    #region UnityFunctions

    private void Awake()
    {
        // Every method below dereferences Business without a null check, so the card needs a
        // BusinessHandler on the same GameObject.
        Business = transform.GetComponent<BusinessHandler>();
    }

    private void Start()
    {
        UpdateStoreLevel();
        HireManagerTxt.text = MoneyFormat.NoSpaceATAll(Business.Manager.Cost);
        UpdateBotsProduced();
        // FindGameObjectWithTag returns null when nothing carries the tag, and the next line would
        // then throw.
        GameObject listPanel =  GameObject.FindGameObjectWithTag("ListPanel");
       
        var businesses = listPanel.GetComponentsInChildren<BusinessHandler>();
        foreach (var b in businesses)
        {
            // Picks the handler whose Id is one lower; for example, Id 4 pairs with Id 3. When no
            // handler matches, previousBusiness is left pointing at this card's own Business.
            if (b.BusinessInfo.Id + 1 == Business.BusinessInfo.Id)
            {
                previousBusiness = b;
                break;
            }
            previousBusiness = Business;
        }

        UpdateUI();
    }

    #endregion

 
    
    
    
    #region StoreUI

    public void UpdateUI()
    {
        if (previousBusiness != null)
        {
            // && binds tighter than ||, so buying opens when the previous factory is owned and
            // this one is not, or always for Id 1. Example: previous count 2 and this count 0
            // enables it; this count 1 disables it unless Id is 1.
            if (previousBusiness.BusinessInfo.BusinessCount > 0 && Business.BusinessInfo.BusinessCount == 0 ||
                Business.BusinessInfo.Id == 1)
            {
                LockedStoreName.text =
                    $"{LocalizationManager.instace.TranslateDynamicText("Dynamic.BuyBus")} {Business.BusinessInfo.Id}\"";
                LockedStorePrice.text = MoneyFormat.Default(Business.BusinessInfo.BaseCost);

                if (BuyBusinessButton.interactable == false)
                {
                    BuyBusinessButton.interactable = true;
                }
            }
            else
            {
                if (BuyBusinessButton.interactable)
                {
                    BuyBusinessButton.interactable = false;
                }
            }
        }
       

        // Once the manager is unlocked, the hire button is hidden and the hired icon shown;
        // nothing in this class reverses that.
        if (Business.BusinessInfo.ManagerUnlocked)
        {
            UnlockManager.gameObject.SetActive(false);
            hiredManager.gameObject.SetActive(true);
        }
        

        // White when the manager is still for sale and affordable; gray otherwise, which includes
        // after hiring.
        if (!Business.BusinessInfo.ManagerUnlocked
            && GameHandler.instance.CanBuy(Business.Manager.Cost))
        {
            UnlockManager.GetComponent<Image>().color = Color.white;
        }
        else
        {
            UnlockManager.GetComponent<Image>().color =
                new Color32(173, 173, 173, 255);
        }

        // Swaps the locked panel for the owned panel after the first level. The activeSelf check
        // makes this happen only once.
        if (Business.BusinessInfo.BusinessCount >= 1 && PurchasePanel.activeSelf)
        {
            PurchasePanel.SetActive(false);
            PurchasedPanel.SetActive(true);
        }
        // The price is BaseCost × CostMultiplier^BusinessCount; for example, 100 × 1.15² = 132.25
        // at count 2. The arrow shows only when that is affordable and the count is still below
        // the last BonusGiver threshold.
        if (GameHandler.instance.GameDataInHandler.CurrentBalanceOfMoney >= (Business.BusinessInfo.BaseCost) * Mathf.Pow(Business.BusinessInfo.CostMultiplier, Business.BusinessInfo.BusinessCount) && Business.BusinessInfo.BusinessCount < Business.BonusGiver[Business.BonusGiver.Length-1])
        {
            upgradeArrow.gameObject.SetActive(true);
        }
        else
        {
            upgradeArrow.gameObject.SetActive(false);
        }
        // This returns at once unless this factory's upgrade panel is the open one.
        UpdateBuyButton();
    }

    public void OpenUpgradesPanel()
    {
        // Must be set before UpdateBuyButton, whose guard compares against this Id.
        GameHandler.instance.activeFactoryUpgradeWindowID = Business.BusinessInfo.Id;
        GameUI.instance.FactoryUpgradeClick();
        UpdateBuyButton();
        UpdatePanelText();
        // The buttons are shared by every card, so old listeners are cleared first; otherwise one
        // click would also act on each factory opened earlier.
        GameUI.instance.expandBtn.onClick.RemoveAllListeners();
        GameUI.instance.expandBtn10.onClick.RemoveAllListeners();
        GameUI.instance.expandBtn50.onClick.RemoveAllListeners();
        GameUI.instance.expandBtnMax.onClick.RemoveAllListeners();
        GameUI.instance.upgradeBtn.onClick.RemoveAllListeners();
        if (GameHandler.instance.rewardedVersion)
        {
            GameUI.instance.rewardFactoryBtn.GetComponent<Button>().onClick.RemoveAllListeners();
            
        }
        // Codes 1 to 4 select the step sizes handled in ExpandBy.
        GameUI.instance.expandBtn.onClick.AddListener(()=>ExpandBy(1));
        GameUI.instance.expandBtn10.onClick.AddListener(()=>ExpandBy(2));
        GameUI.instance.expandBtn50.onClick.AddListener(()=>ExpandBy(3));
        GameUI.instance.expandBtnMax.onClick.AddListener(()=>ExpandBy(4));
        if (GameHandler.instance.rewardedVersion)
        {
            GameUI.instance.rewardFactoryBtn.GetComponent<Button>().onClick.AddListener(() => WatchRewardedAndUpgrade(Business.BusinessInfo.Id));
        }
        GameUI.instance.upgradeBtn.onClick.AddListener(()=>BuyStoreClick());
    }

    private void WatchRewardedAndUpgrade(int busId)
    {
        // Passes the "Factory" label and the factory Id; what happens after the ad is left to
        // AdManager.
        AdManager.instance.PlayRewardedAd("Factory", busId);
    }
    
    public void UpdatePanelText()
    {
        // The step previewed below. A levelIncrement of 0 is previewed as one level.
        int inc = Business.levelIncrement;
        if (inc == 0)
        {
            inc = 1;
        }
        // Production per second is BaseProfit × (TotalBundles × DoubleFabrics) / TimerInSeconds.
        // Example: 10 × (3 × 2) / 4 = 15/s.
        GameUI.instance.totalProductionTxt.text =
            MoneyFormat.Default(Business.BusinessInfo.BaseProfit * (Business.BusinessInfo.TotalBundles * GameHandler.instance.GameDataInHandler.DoubleFabrics) / Business.BusinessInfo.TimerInSeconds) + "/s";
        GameUI.instance.totalBundles.text = "" + (Business.BusinessInfo.TotalBundles * GameHandler.instance.GameDataInHandler.DoubleFabrics);
        GameUI.instance.speedTxt.text = MoneyFormat.Default(Business.BusinessInfo.BaseProfit / Business.BusinessInfo.TimerInSeconds) + "/s";
        GameUI.instance.robotBundleTxt.text = MoneyFormat.Default(Math.Round(Business.BusinessInfo.BaseProfit));
        GameUI.instance.currentLevel.text = LocalizationManager.instace.TranslateDynamicText("Dynamic.Level", ": " + Business.BusinessInfo.BusinessCount);
        // Expects BonusGivingLevelBots to be a valid index into BonusGiver; past the last
        // threshold this indexing throws.
        GameUI.instance.upgradePanelProgressTxt.text = LocalizationManager.instace.TranslateDynamicText("Dynamic.NextBoost", " " +
                                                       Business.BonusGiver[Business.BusinessInfo.BonusGivingLevelBots].ToString());

        // Fills between the previous and the next threshold. Example: with BonusGiver {25, 50,
        // 100}, index 1 and count 30, the fill is (30 − 25) / (50 − 25) = 0.2. The cast makes this
        // a float division.
        if (Business.BusinessInfo.BonusGivingLevelBots > 0)
        {
            GameUI.instance.upgradePanelProgressBar.fillAmount =
                (float) (Business.BusinessInfo.BusinessCount - Business.BonusGiver[Business.BusinessInfo.BonusGivingLevelBots - 1]) /
                (Business.BonusGiver[Business.BusinessInfo.BonusGivingLevelBots] -
                 Business.BonusGiver[Business.BusinessInfo.BonusGivingLevelBots - 1]);
        }
        else
        {
            GameUI.instance.upgradePanelProgressBar.fillAmount =
                (float) Business.BusinessInfo.BusinessCount / (Business.BonusGiver[Business.BusinessInfo.BonusGivingLevelBots]);
        }

        // From level 100 on, purchase buttons are hidden, every next-level field reads as maxed,
        // and the preview is skipped.
        if (Business.BusinessInfo.BusinessCount >= 100)
        {
            GameUI.instance.rewardFactoryBtn.SetActive(false);
            GameUI.instance.upgradeBtn.gameObject.SetActive(false);
            GameUI.instance.upgradeBtnTxt.gameObject.SetActive(false);
            GameUI.instance.nextTotalProductionTxt.text = LocalizationManager.instace.TranslateDynamicText("Dynamic.Max");
            GameUI.instance.nextTotalBundles.text = LocalizationManager.instace.TranslateDynamicText("Dynamic.Max");
            GameUI.instance.nextSpeedTxt.text = LocalizationManager.instace.TranslateDynamicText("Dynamic.Max");
            GameUI.instance.nextRobotBundleTxt.text = LocalizationManager.instace.TranslateDynamicText("Dynamic.Max");
            GameUI.instance.upgradePanelProgressTxt.text = LocalizationManager.instace.TranslateDynamicText("Dynamic.Max");
            return;
        }

        // In the rewarded build, when even one level is unaffordable, the ad button replaces the
        // buy button and the step is forced back to x1. That keeps the preview at a single level.
        if (GameHandler.instance.rewardedVersion)
        {
            if (GameHandler.instance.CanBuy(Business.OneLevelCost()))
            {
                GameUI.instance.rewardFactoryBtn.SetActive(false);
                GameUI.instance.upgradeBtn.gameObject.SetActive(true);
                GameUI.instance.upgradeBtnTxt.gameObject.SetActive(true);
                GameUI.instance.upgradeBtnTxt.color = Color.white;
            }
            else
            {
                GameUI.instance.rewardFactoryBtn.SetActive(true);
                GameUI.instance.upgradeBtn.gameObject.SetActive(false);
                GameUI.instance.upgradeBtnTxt.color = new Color32(255, 0, 7, 255);
                GameHandler.instance.xWhatFactory = 1;
                GameUI.instance.x10FactoryBtn.SetActive(false);
                GameUI.instance.x50FactoryBtn.SetActive(false);
                GameUI.instance.xMaxFactoryBtn.SetActive(false);
                GameUI.instance.x1FactoryBtn.SetActive(true);
                Business.levelIncrement = 1;
                inc = 1;
            }
        }
        else
        {
            GameUI.instance.upgradeBtn.gameObject.SetActive(true);
            GameUI.instance.upgradeBtnTxt.gameObject.SetActive(true);
        }
       
        double nextTotalProductionTxtValue = 0;
        double nextTotalBundlesValue = 0;
        double nextBaseSpeed = 0;
        double nextBaseProfit = 0;
        double nextSpeedTxtValue = 0;
        // The preview crosses at least the next threshold. Example: count 48, inc 10, index 1,
        // BonusGiver {25, 50, 100}: 58 ≥ 50 counts and 58 < 100 does not, so thresholdsReached is
        // 1.
        if (Business.BusinessInfo.BusinessCount + inc >=
            Business.BonusGiver[(Business.BusinessInfo.BonusGivingLevelBots)])
        {
            int thresholdsReached = 0;

            for (int i = Business.BusinessInfo.BonusGivingLevelBots; i < Business.BonusGiver.Length; i++)
            {
                if (Business.BusinessInfo.BusinessCount + inc >= Business.BonusGiver[i])
                {
                    thresholdsReached++;
                }

            }

            if (thresholdsReached == 0)
            {
                thresholdsReached = 1;
            }

            nextBaseSpeed = Business.BusinessInfo.ConveyerSpeed / Mathf.Pow(Business.BusinessInfo.AssemblingTimeMinus, thresholdsReached) -
                            Business.BusinessInfo.ConveyerSpeed;
            // One extra bundle is previewed for each threshold crossed.
            nextTotalBundlesValue = thresholdsReached;
            nextBaseProfit = Business.NextBaseProfit;
            // The speed gain is the new profit per second, with the timer scaled by
            // AssemblingTimeMinus to the power of the thresholds crossed, minus the current profit
            // per second.
            nextSpeedTxtValue =
                ((Business.BusinessInfo.BaseProfit + Business.NextBaseProfit) /
                 (Business.BusinessInfo.TimerInSeconds * Mathf.Pow(Business.BusinessInfo.AssemblingTimeMinus, thresholdsReached))) -
                (Business.BusinessInfo.BaseProfit / Business.BusinessInfo.TimerInSeconds);
            // The production gain is new per-second profit × new bundle count, minus current
            // per-second profit × current bundle count.
            nextTotalProductionTxtValue = (((Business.BusinessInfo.BaseProfit / Business.BusinessInfo.TimerInSeconds) + nextSpeedTxtValue) *
                                           ((Business.BusinessInfo.TotalBundles * GameHandler.instance.GameDataInHandler.DoubleFabrics) + nextTotalBundlesValue)) -
                                          ((Business.BusinessInfo.BaseProfit / Business.BusinessInfo.TimerInSeconds) *
                                           (Business.BusinessInfo.TotalBundles * GameHandler.instance.GameDataInHandler.DoubleFabrics));
        }
        else
        {
            // With no threshold crossed, the bundle gain stays 0 and every gain comes from
            // NextBaseProfit alone.
            nextTotalProductionTxtValue = (Business.NextBaseProfit * (Business.BusinessInfo.TotalBundles * GameHandler.instance.GameDataInHandler.DoubleFabrics)) /
                                          Business.BusinessInfo.TimerInSeconds;
            nextBaseProfit = Business.NextBaseProfit;
            nextSpeedTxtValue = Business.NextBaseProfit / Business.BusinessInfo.TimerInSeconds;
        }

        GameUI.instance.nextTotalProductionTxt.text = "+" + MoneyFormat.Default(nextTotalProductionTxtValue) + "/s";
        GameUI.instance.nextTotalBundles.text = "+" + MoneyFormat.Default(nextTotalBundlesValue);
        GameUI.instance.nextSpeedTxt.text = "+" + MoneyFormat.Default(nextSpeedTxtValue) + "/s";

        GameUI.instance.nextRobotBundleTxt.text = "+" + MoneyFormat.Default(Math.Round(nextBaseProfit));


    }
    
    /// <summary>
    /// Maps codes 1 to 4 to xWhatFactory values 1, 10, 50 and 999 and shows only the matching
    /// indicator. Any other code keeps the mode but still refreshes the panel.
    /// </summary>
    private void ExpandBy(int i)
    {
        AudioHandler.instance.PlayxChangeSfx();
        if (i == 1)
        {
            GameHandler.instance.xWhatFactory = 1;
            GameUI.instance.x10FactoryBtn.SetActive(false);
            GameUI.instance.x50FactoryBtn.SetActive(false);
            GameUI.instance.xMaxFactoryBtn.SetActive(false);
            GameUI.instance.x1FactoryBtn.SetActive(true);
        }
        else if (i == 2)
        {
            GameHandler.instance.xWhatFactory = 10;
            GameUI.instance.x10FactoryBtn.SetActive(true);
            GameUI.instance.x50FactoryBtn.SetActive(false);
            GameUI.instance.xMaxFactoryBtn.SetActive(false);
            GameUI.instance.x1FactoryBtn.SetActive(false);
        }
        else if (i == 3)
        {
            GameHandler.instance.xWhatFactory = 50;
            GameUI.instance.x10FactoryBtn.SetActive(false);
            GameUI.instance.x50FactoryBtn.SetActive(true);
            GameUI.instance.xMaxFactoryBtn.SetActive(false);
            GameUI.instance.x1FactoryBtn.SetActive(false);
        }
        else if (i == 4)
        {
            GameHandler.instance.xWhatFactory = 999;
            GameUI.instance.x10FactoryBtn.SetActive(false);
            GameUI.instance.x50FactoryBtn.SetActive(false);
            GameUI.instance.xMaxFactoryBtn.SetActive(true);
            GameUI.instance.x1FactoryBtn.SetActive(false);
        }

        // The price is refreshed before the preview text.
        UpdateBuyButton();
        UpdatePanelText();
    }

    public void UnlockNewFactory()
    {
        // Charged at the current count's price, before the increment. The count rises by exactly
        // one here, directly, without going through Business.BuyStore.
        double nextStoreCost = (Business.BusinessInfo.BaseCost) *
                               Mathf.Pow(Business.BusinessInfo.CostMultiplier, Business.BusinessInfo.BusinessCount);
        if (GameHandler.instance.CanBuy(nextStoreCost))
        {
            Business.BusinessInfo.BusinessCount++;
            GameHandler.instance.AddToMoneyBalance(-nextStoreCost);
            UpdateStoreLevel();
            AudioHandler.instance.PlayOtherClickSfx();
            // The rate prompt is scheduled only when this factory's Id equals RateUsLevel and the
            // game is not yet rated.
            if (Business.BusinessInfo.Id == GameHandler.instance.GameDataInHandler.RateUsLevel &&
                GameHandler.instance.GameDataInHandler.Rated == false)
            {
                StartCoroutine(WaitUntilShow());
            }

            if (Business.BusinessInfo.Id == 3)
            {
                // PlayerPrefs.GetInt returns 0 for a missing key. Offer 1 is tried first, and
                // offer 0 only when GO_2 is already nonzero.
                if (PlayerPrefs.GetInt("GO_2") == 0)
                {
                    GameUI.instance.OpenSpecialOffer(1);
                   
                }
                else if (PlayerPrefs.GetInt("GO_1") == 0)
                {
                    GameUI.instance.OpenSpecialOffer(0);
                }
             }
            #region EventForLevels
            // The event name is built from the Id; for example, Id 5 gives
            // "LogUnlockFabric_5Event". MonoBehaviour.Invoke then calls the method of that name on
            // FacebookManager with no delay.
            string eventForFacebook = "LogUnlockFabric_" + Business.BusinessInfo.Id + "Event";
            FacebookManager.instance.Invoke(eventForFacebook, 0f);
            #endregion
        }
        else
        {
            GameUI.instance.ShowNotEnoughGold();
        }
        
        
    }

    
    /// <summary>
    /// Checks once per frame and keeps waiting while GameUI is in its Showing state. Half a second
    /// later it opens the rate dialog without checking that state again.
    /// </summary>
    IEnumerator WaitUntilShow()
    {
        while (true)
        {
            yield return null;
            if (GameUI.instance.CurrentState == GameUI.State.Showing) continue;
            yield return new WaitForSeconds(0.5f);
            GameUI.instance.OpenRateGame();
            break;
        }
    }
    public void BuyStoreClick()
    {
        // The cost is read before BuyStore runs, so the player is charged the price shown for the
        // current level and step, not the next one. At the cap nothing is bought or charged.
        double nextStoreCost = Business.NextStoreCost;
        if (Business.BusinessInfo.BusinessCount >= 100) return;
        if (GameHandler.instance.CanBuy(nextStoreCost))
        {
            // The same one-time panel swap as in UpdateUI, done before the purchase.
            if (Business.BusinessInfo.BusinessCount >= 1 && PurchasePanel.activeSelf)
            {
                Debug.Log("JEI PAMATYSI MANE - PASPAUSK. AS NEZINAU UZ KA ESU ATSAKINGAS!!!");
                PurchasePanel.SetActive(false);
                PurchasedPanel.SetActive(true);
            }
            

            // Business.BuyStore advances the level; the charge uses the cost captured before it
            // ran, then the label and preview are refreshed.
            Business.BuyStore();
            GameHandler.instance.AddToMoneyBalance(-nextStoreCost);
            UpdateStoreLevel();
            UpdatePanelText();
            AudioHandler.instance.PlayOtherClickSfx();
        }
        else
        {
            GameUI.instance.ShowNotEnoughGold();
        }
    }

    public void UpdateBotsProduced()
    {
        // Bot counts are rounded to whole numbers before formatting.
        StoreBotsProduced.text = MoneyFormat.Default(Math.Round(Business.BusinessInfo.BotsProduced));

    }

    public void UpdateStoreLevel()
    {
        // This label is built from fixed text and is not passed through LocalizationManager.
        StoreCountText.text ="Lvl: " + Business.BusinessInfo.BusinessCount;
    }

    public void UpdateBuyButton()
    {
        if (GameHandler.instance.activeFactoryUpgradeWindowID != Business.BusinessInfo.Id) return;
        
        // Shows NextStoreCost, the price for the currently selected step, rounded.
        double nextStoreCost = Business.NextStoreCost;
        GameUI.instance.upgradeBtnTxt.text =" "+ MoneyFormat.Default(Math.Round((nextStoreCost)));
        if (Business.levelIncrement == 0)
        {
            // A levelIncrement of 0 is displayed as x1, matching the preview in UpdatePanelText.
            GameUI.instance.expandByTxt.text = LocalizationManager.instace.TranslateDynamicText("Dynamic.LevelUp")+" x1";
        }
        else
        {
            GameUI.instance.expandByTxt.text = LocalizationManager.instace.TranslateDynamicText("Dynamic.LevelUp")+ " x" + Business.levelIncrement;
        }

        // At the cap the buttons stay hidden, as UpdatePanelText left them.
        if (GameHandler.instance.rewardedVersion && Business.BusinessInfo.BusinessCount < 100)
        {
            // Affordability is judged on one level, not on the selected step, so a large step can
            // still show the buy button.
            if (GameHandler.instance.CanBuy(Business.OneLevelCost()))
            {
                GameUI.instance.rewardFactoryBtn.SetActive(false);
                GameUI.instance.upgradeBtn.gameObject.SetActive(true);
                GameUI.instance.upgradeBtnTxt.color = Color.white;
            }
            else
            {
                GameUI.instance.rewardFactoryBtn.SetActive(true);
                GameUI.instance.upgradeBtn.gameObject.SetActive(false);
                
                GameUI.instance.upgradeBtnTxt.color = new Color32(255, 0, 7, 255);
                // Falls back to single-level mode when one level is unaffordable and reprints the
                // price afterwards.
                GameHandler.instance.xWhatFactory = 1;
                GameUI.instance.x10FactoryBtn.SetActive(false);
                GameUI.instance.x50FactoryBtn.SetActive(false);
                GameUI.instance.xMaxFactoryBtn.SetActive(false);
                GameUI.instance.x1FactoryBtn.SetActive(true);
                
                nextStoreCost = Business.NextStoreCost;
                GameUI.instance.upgradeBtnTxt.text =
                    " " + MoneyFormat.Default(Math.Round((nextStoreCost)));
                
                Business.levelIncrement = 1;
            }
        }
        else if (GameHandler.instance.CanBuy(nextStoreCost))
        {
            if (GameUI.instance.upgradeBtn.gameObject.activeSelf)
            {
                GameUI.instance.upgradeBtn.GetComponent<Image>().color = Color.white;
            }
        }
        else
        {
            if (GameUI.instance.upgradeBtn.gameObject.activeSelf)
            {
                GameUI.instance.upgradeBtn.GetComponent<Image>().color = Color.gray;
            }
        }
    }
    
    
    #endregion
    
    #region ManagerUI

    public void StartTimerClick()
    {
        // Only starts a production cycle by hand while no manager is unlocked; once one is
        // unlocked, clicks do nothing here.
        if (!Business.BusinessInfo.ManagerUnlocked)
        {
            Business.AnimationClickStart();
        }
    }

    #endregion
}
