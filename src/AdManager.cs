/*
 * Loads and shows Google Mobile Ads rewarded, interstitial and banner ads, and turns finished
 * rewarded views into in-game rewards. The SDK event handlers only set boolean flags. The
 * CheckForReward coroutine, started in Start, polls those flags once per frame and does the game
 * and UI work. A rewarded request therefore runs PlayRewardedAd, then ShowRewardedAd, then the
 * SDK, then HandleUserEarnedReward, which sets a flag the coroutine acts on. Two rewarded ads are
 * kept loading so one can be shown while the other reloads, and interstitials are rate-limited by
 * canWatchAd, which an Invoke timer re-arms after adsInterval seconds.
 */
using GoogleMobileAds.Api;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Other scripts reach this through the static instance set in Awake. Start reads the GameUI,
/// PersistData and GameHandler singletons, so those must exist by the time Start runs.
/// </summary>
public class AdManager : MonoBehaviour
{
    /// <summary>
    /// Start replaces this with the debug app id when PersistData debug is on, before
    /// MobileAds.Initialize uses it.
    /// </summary>
    public string appId = "YOUR_ADMOB_APP_ID";

    /// <summary>
    /// Scenario name from the last PlayRewardedAd call; when a reward arrives, the coroutine
    /// matches it against fixed strings.
    /// </summary>
    string reward;
    /// <summary>
    /// Business id for the "Factory" reward; only the two-argument PlayRewardedAd sets it, so it
    /// otherwise keeps its last value.
    /// </summary>
    int id;

    /// <summary>
    /// These flags are set by SDK callbacks and reset to false by CheckForReward, which handles at
    /// most one per frame in the order rewarded, error, loaded, closed, bannerShown.
    /// </summary>
    bool rewarded;
    bool loaded;
    bool closed;
    bool error;
    bool bannerShown;
    bool bottomPanelRaised;

    public Animator adLoaderAnim;


    [Header("Rewarded Ads")]
    public string adUnitId = "YOUR_REWARDED_AD_UNIT_ID";
    public string adUnitIdDebug = "ca-app-pub-3940256099942544/5224354917";

    /// <summary>
    /// Two separately loaded rewarded ads. ShowRewardedAd prefers the first, and the other can
    /// still be ready while the shown one reloads.
    /// </summary>
    private RewardedAd rewardedAdNr1;

    private RewardedAd rewardedAdNr2;


    [Header("Interstitial Ads")]
    public string interAdUnit = "NOT USED";
    public string interAdUnitDebug = "ca-app-pub-3940256099942544/1033173712";

    InterstitialAd interstitialAd;

    /// <summary>
    /// AdProcess sets this after adsInterval seconds and ShowInterstitial clears it, which keeps a
    /// minimum gap between interstitials.
    /// </summary>
    public bool canWatchAd;


    [Header("Banner Ads")]
    public string bannerAdUnit = "NOT USED";
    public string bannerAdUnitDebug = "ca-app-pub-3940256099942544/6300978111";

    BannerView bannerView;

    /// <summary>
    /// UI panel that is moved up by the banner height the first time the banner loads.
    /// </summary>
    public RectTransform bottomPanel;

    public static AdManager instance;


    void Awake()
    {
        // Each new AdManager overwrites this field.
        instance = this;
    }

    void Start()
    {
        // Stays disabled until a rewarded ad reports loaded; the coroutine then re-enables it.
        GameUI.instance.getx2GoldAdBtn.interactable = false;
    
        if (PersistData.instance.debug)
        {
            appId = "ca-app-pub-3940256099942544~3347511713";
        }

        // Initialization comes before any ad object below is created.
        MobileAds.Initialize(appId);
        if (!PersistData.instance.debug)
        {
            // Both slots load the same unit id (debug or release), so either can serve any
            // scenario.
            rewardedAdNr1 = CreateAndLoadRewardedAd(adUnitId);

        }
        else
        {
            rewardedAdNr1 = CreateAndLoadRewardedAd(adUnitIdDebug);
        }

        if (!PersistData.instance.debug)
        {
            rewardedAdNr2 = CreateAndLoadRewardedAd(adUnitId);

        }
        else
        {
            rewardedAdNr2 = CreateAndLoadRewardedAd(adUnitIdDebug);
        }
        

        // Interstitial and banner ads are requested only in the interstitial version, and
        // AdProcess is scheduled only here.
        if (GameHandler.instance.interstitialVersion)
        {
            if (!PersistData.instance.debug)
            {
                RequestInterstitial(interAdUnit);
            }
            else
            {
                RequestInterstitial(interAdUnitDebug);
            }

            if (!PersistData.instance.debug)
            {
                RequestBanner(bannerAdUnit);
            }
            else
            {
                RequestBanner(bannerAdUnitDebug);
            }
            // The first interstitial is allowed only adsInterval seconds after Start.
            Invoke("AdProcess", GameHandler.instance.adsInterval);
        }
            

        // Runs for the object's lifetime and is the only place the flags are acted on.
        StartCoroutine(CheckForReward());
    }

    /// <summary>
    /// On regaining focus, both rewarded slots are recreated if neither is ready. If one is ready,
    /// loaded is set so the coroutine re-enables the double-gold button and triggers the loader
    /// animation.
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            if (!rewardedAdNr1.IsLoaded() && !rewardedAdNr2.IsLoaded())
            {
                if (!PersistData.instance.debug)
                {
                    rewardedAdNr1 = CreateAndLoadRewardedAd(adUnitId);

                }
                else
                {
                    rewardedAdNr1 = CreateAndLoadRewardedAd(adUnitIdDebug);
                }

                if (!PersistData.instance.debug)
                {
                    rewardedAdNr2 = CreateAndLoadRewardedAd(adUnitId);

                }
                else
                {
                    rewardedAdNr2 = CreateAndLoadRewardedAd(adUnitIdDebug);
                }
            }
            else
            {
                loaded = true;
            }
        }
        
    }
    /// <summary>
    /// Same check as OnApplicationFocus, run when the app resumes from pause.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            if (!rewardedAdNr1.IsLoaded() && !rewardedAdNr2.IsLoaded())
            {
                if (!PersistData.instance.debug)
                {
                    rewardedAdNr1 = CreateAndLoadRewardedAd(adUnitId);

                }
                else
                {
                    rewardedAdNr1 = CreateAndLoadRewardedAd(adUnitIdDebug);
                }

                if (!PersistData.instance.debug)
                {
                    rewardedAdNr2 = CreateAndLoadRewardedAd(adUnitId);

                }
                else
                {
                    rewardedAdNr2 = CreateAndLoadRewardedAd(adUnitIdDebug);
                }
            }
            else
            {
                loaded = true;
            }
        }
        
    }

    private void Update()
    {
        // In the interstitial version every click or tap can try an interstitial; ShowInterstitial
        // itself checks that one is loaded and the interval has passed.
        if (Input.GetMouseButtonDown(0) && GameHandler.instance.interstitialVersion)
        {
            // Requires the EventSystem to have a selected UI object at that moment.
            if (EventSystem.current.currentSelectedGameObject != null)
            {
                ShowInterstitial();
            }
        }
    }

    /// <summary>
    /// Invoke target, called by name, that allows the next interstitial.
    /// </summary>
    void AdProcess()
    {
        canWatchAd = true;
    }

    /// <summary>
    /// Polls once per frame through yield return null. Because of the else-if chain, if a reward
    /// and a close arrive together, the reward is paid this frame and the reload waits for the
    /// next.
    /// </summary>
    IEnumerator CheckForReward()
    {
        while (true)
        {
            yield return null;

            if (rewarded)
            {
                // Scenario strings are matched exactly and case-sensitively. An unmatched string
                // pays nothing but still clears rewarded.
                if (reward == "superCash")
                {
                    // In debug the player gets 10 plus 500, i.e. 510.
                    GameHandler.instance.AddSuperCash(10f);
                    if (PersistData.instance.debug)
                    {
                        GameHandler.instance.AddSuperCash(500f);
                    }

                    FacebookManager.instance.LogWatchedRewardedAdEvent("SuperCash");
                }
                else if (reward == "doubleIdleGold")
                {
                    // Pays twice the idle amount GameUI reports at this moment, then closes the
                    // dialog.
                    GameHandler.instance.AddToMoneyBalance(GameUI.instance.GetIdleMoney() * 2f);
                    GameUI.instance.DialogClose();

                    FacebookManager.instance.LogWatchedRewardedAdEvent("DoubleIdleGold");
                }
                else if (reward == "cargoUpgrade")
                {
                    Cargo.instance.UpgradeCargo();
                    GameHandler.instance.AddToMoneyBalance(0f);

                    FacebookManager.instance.LogWatchedRewardedAdEvent("CargoUpgradeWithAd");
                }
                else if(reward=="Factory")
                {
                    // Pays only the first business whose Id equals the saved id; if none matches,
                    // nothing is bought.
                    foreach (BusinessHandler bh in GameHandler.instance.businessHandlers)
                    {
                        if (bh.BusinessInfo.Id == id)
                        {
                            bh.BuyStore();
                            bh.gameObject.GetComponent<BusinessUI>().UpdateStoreLevel();
                            bh.gameObject.GetComponent<BusinessUI>().UpdateBuyButton();
                            bh.gameObject.GetComponent<BusinessUI>().UpdatePanelText();

                            FacebookManager.instance.LogWatchedRewardedAdEvent("FactoryUpgradeWithAd");

                            break;
                        }
                    }
                }
                else if(reward == "DoubleCargo")
                {
                    // Each boost branch adds 14400 to its own timer and sets its multiplier to 2.
                    GameHandler.instance.AddDoubleCargoTimer(14400f);
                    GameHandler.instance.SetDoubleCargoSpeed(2);
                    AudioHandler.instance.PlayUseBoostSfx();

                    FacebookManager.instance.LogWatchedRewardedAdEvent(reward);
                }
                else if(reward == "DoubleMinerals")
                {
                    GameHandler.instance.SetDoubleMineralsPrice(2f);
                    GameHandler.instance.AddDoubleMineralsTimter(14400f);
                    AudioHandler.instance.PlayUseBoostSfx();

                    FacebookManager.instance.LogWatchedRewardedAdEvent(reward);
                }
                else if(reward == "DoubleFactories")
                {
                    GameHandler.instance.SetDoubleFabrics(2f);
                    GameHandler.instance.AddDoubleFabricsTimter(14400f);
                    AudioHandler.instance.PlayUseBoostSfx();

                    FacebookManager.instance.LogWatchedRewardedAdEvent("DoubleFactory");
                }
                else if(reward == "SkipPlanet")
                {
                    GameHandler.instance.AddSkipPlanets(1);
                    // The counter shows n/5. Reaching 5 turns it green and disables the button,
                    // e.g. going from 4 to 5 shows a green 5/5.
                    if(GameHandler.instance.GameDataInHandler.SkipPlanets < 5)
                    {
                        GameUI.instance.howMuchTakenSkipPlanetTxt.text = GameHandler.instance.GameDataInHandler.SkipPlanets + "/5";
                    }
                    else
                    {
                        GameUI.instance.howMuchTakenSkipPlanetTxt.text = "<color=#00FB41FF>" + GameHandler.instance.GameDataInHandler.SkipPlanets + "/5</color>";
                        GameUI.instance.skipOnePlanetBtn.interactable = false;
                    }
                    AudioHandler.instance.PlayUseBoostSfx();

                    FacebookManager.instance.LogWatchedRewardedAdEvent(reward);
                }

                rewarded = false;
            }
            else if (error)
            {
                // When connected, the user sees a load-failure message and each slot that isn't
                // loaded is recreated. Otherwise only a no-internet message appears and no reload
                // starts.
                if (GameHandler.instance.connected)
                {
                    GameUI.instance.ShowAdNotLoaded(LocalizationManager.instace.TranslateDynamicText("Dynamic.AdFailedToLoad"), 1.5f);
                    if (!rewardedAdNr1.IsLoaded())
                    {
                        if (!PersistData.instance.debug)
                        {
                            rewardedAdNr1 = CreateAndLoadRewardedAd(adUnitId);

                        }
                        else
                        {
                            rewardedAdNr1 = CreateAndLoadRewardedAd(adUnitIdDebug);
                        }
                    }
                    if (!rewardedAdNr2.IsLoaded())
                    {
                        if (!PersistData.instance.debug)
                        {
                            rewardedAdNr2 = CreateAndLoadRewardedAd(adUnitId);

                        }
                        else
                        {
                            rewardedAdNr2 = CreateAndLoadRewardedAd(adUnitIdDebug);
                        }
                    }
                }
                else
                {
                    GameUI.instance.ShowAdNotLoaded(LocalizationManager.instace.TranslateDynamicText("Dynamic.NoInternet"), 1.5f);
                }
                


                error = false;
            }
            else if (loaded)
            {
                // Runs for each slot that finishes loading, so the animation trigger can fire more
                // than once.
                adLoaderAnim.SetTrigger("Loaded");
                GameUI.instance.getx2GoldAdBtn.interactable = true;

                loaded = false;
            }
            else if (closed)
            {
                // After a rewarded ad closes, only slots that are no longer loaded are replaced,
                // so a still-ready slot keeps its ad.
                if (!rewardedAdNr1.IsLoaded())
                {
                    if (!PersistData.instance.debug)
                    {
                        rewardedAdNr1 = CreateAndLoadRewardedAd(adUnitId);
                        
                    }
                    else
                    {
                        rewardedAdNr1 = CreateAndLoadRewardedAd(adUnitIdDebug);
                    }
                    
                }

                if(!rewardedAdNr2.IsLoaded())
                {
                    if (!PersistData.instance.debug)
                    {
                        rewardedAdNr2 = CreateAndLoadRewardedAd(adUnitId);

                    }
                    else
                    {
                        rewardedAdNr2 = CreateAndLoadRewardedAd(adUnitIdDebug);
                    }
                }
                closed = false;
            }
            else if (bannerShown)
            {
                // Raises the bottom panel by the banner's pixel height so the banner does not
                // cover it. A banner that loads again (a refresh) leaves it where it is.
                if (!bottomPanelRaised)
                    bottomPanel.anchoredPosition = new Vector2(bottomPanel.anchoredPosition.x, bottomPanel.anchoredPosition.y + CalculateBannerHeight());
                bottomPanelRaised = true;

                bannerShown = false;
            }
        }
    }

    #region RewardedAds
    /// <summary>
    /// Attaches the loaded, earned, closed and opening handlers before LoadAd, then returns the ad
    /// for the caller to store in a slot.
    /// </summary>
    public RewardedAd CreateAndLoadRewardedAd(string adID)
    {
        RewardedAd adToReturn = new RewardedAd(adID);

        adToReturn.OnAdLoaded += HandleRewardedAdLoaded;
        adToReturn.OnUserEarnedReward += HandleUserEarnedReward;
        adToReturn.OnAdClosed += HandleRewardedAdClosed;
        adToReturn.OnAdOpening += HandleAdOpening;

        AdRequest request = new AdRequest.Builder().Build();
        adToReturn.LoadAd(request);

        return adToReturn;
    }
    /// <summary>
    /// Stores the scenario for the coroutine, then shows whichever slot is ready.
    /// </summary>
    public void PlayRewardedAd(string scenario)
    {
        reward = scenario;

        FacebookManager.instance.LogClickedToWatchAd();
        
        ShowRewardedAd();
    }
    /// <summary>
    /// Overload for "Factory" rewards, which also need the business id.
    /// </summary>
    public void PlayRewardedAd(string scenario, int businessId)
    {
        reward = scenario;
        id = businessId;
        FacebookManager.instance.LogClickedToWatchAd();

        ShowRewardedAd();
    }
    /// <summary>
    /// With neither slot loaded it sets error, which the coroutine turns into a message and, when
    /// connected, a reload.
    /// </summary>
    void ShowRewardedAd()
    {
        if (rewardedAdNr1.IsLoaded())
        {
            rewardedAdNr1.Show();
        }
        else if (rewardedAdNr2.IsLoaded())
        {
            rewardedAdNr2.Show();
        }
        else
        {
            error = true;
        }
    }
    #endregion
    #region Interstitial
    /// <summary>
    /// Each call creates a fresh interstitial with the close handler attached, and that handler
    /// requests the next one.
    /// </summary>
    void RequestInterstitial(string adID)
    {
        interstitialAd = new InterstitialAd(adID);
        AdRequest request = new AdRequest.Builder().Build();


        interstitialAd.OnAdClosed += HandleOnAdClosed;

        interstitialAd.LoadAd(request);
    }

    /// <summary>
    /// Shows only if loaded and allowed, then blocks further interstitials and schedules AdProcess
    /// again after another adsInterval seconds.
    /// </summary>
    public void ShowInterstitial()
    {
        if (interstitialAd.IsLoaded() && canWatchAd)
        {
            interstitialAd.Show();
            canWatchAd = false;
            Invoke("AdProcess", GameHandler.instance.adsInterval);
        }
    }
    #endregion
    #region Banner
    void RequestBanner(string adID)
    {
        // Its load handler shows the banner and sets bannerShown.
        bannerView = new BannerView(adID, AdSize.SmartBanner, AdPosition.Bottom);

        bannerView.OnAdLoaded += HandleOnAdLoaded;

        AdRequest request = new AdRequest.Builder().Build();


        bannerView.LoadAd(request);
    }

    /// <summary>
    /// Estimates banner height in pixels from the screen height in dp. For example, dpi 480 gives
    /// factor 3, so a 1920-pixel screen is 640 dp; that is above 400 and at most 720, so it returns
    /// 50 × 3 = 150.
    /// </summary>
    float adHeight()
    {
        //using Unity's device-independent pixel (dp)
        var scaleFactor = Screen.dpi / 160.0f;
        var height = Screen.height / scaleFactor;


        if (height > 720.0f)
        {
            return 90.0f * scaleFactor;
        }
        else if (height > 400)
        {
            return 50.0f * scaleFactor;
        }
        else
        {
            return 32.0f * scaleFactor;
        }
    }

    /// <summary>
    /// Same bands as adHeight, but with the dp factor rounded to a whole number. At dpi 480 the
    /// factor is 3, so a 1920-pixel screen falls between 1200 and 2160 and gets 150. A dpi of 80 or
    /// less rounds to 0, so every result is 0.
    /// </summary>
    int CalculateBannerHeight()
    {
        if (Screen.height <= 400 * Mathf.RoundToInt(Screen.dpi / 160f)) // Medium Phone 32dp
        {
            return 32 * Mathf.RoundToInt(Screen.dpi / 160f);
        }
        else if (Screen.height <= 720 * Mathf.RoundToInt(Screen.dpi / 160f)) // Large Phone 50dp
        {
            return 50 * Mathf.RoundToInt(Screen.dpi / 160f);
        }
        else // Large Tablet 90dp
        {
            return 90 * Mathf.RoundToInt(Screen.dpi / 160f);
        }
    }
    #endregion
    #region Event Handlers
    /// <summary>
    /// Interstitials are single-use: the closed one is destroyed and a new one is requested.
    /// </summary>
    void HandleOnAdClosed(object sender, EventArgs args)
    {
        interstitialAd.Destroy();
        if (!interstitialAd.IsLoaded())
        {
            if (!PersistData.instance.debug)
            {
                RequestInterstitial(interAdUnit);
            }
            else
            {
                RequestInterstitial(interAdUnitDebug);
            }
            
        }
    }
    /// <summary>
    /// Every banner load sets bannerShown, but the coroutine raises the panel only the first time.
    /// </summary>
    void HandleOnAdLoaded(object sender, EventArgs e)
    {
        bannerView.Show();

        bannerShown = true;
    }
    
    /// <summary>
    /// Records on the static PersistData flag that an ad has opened.
    /// </summary>
    void HandleAdOpening(object sender, EventArgs e)
    {
        PersistData.comeBackFromAds = true;
    }

    /// <summary>
    /// Marks the reward as earned; the stored scenario decides what is paid.
    /// </summary>
    void HandleUserEarnedReward(object sender, Reward args)
    {
        rewarded = true;
    }

    void HandleRewardedAdLoaded(object sender, EventArgs args)
    {
        loaded = true;
    }

    /// <summary>
    /// The coroutine then reloads whichever slots are spent.
    /// </summary>
    void HandleRewardedAdClosed(object sender, EventArgs args)
    {
        closed = true;
    }

    void HandleRewardedAdFailedToLoad(object sender, AdErrorEventArgs args)
    {

    }
    #endregion
}
