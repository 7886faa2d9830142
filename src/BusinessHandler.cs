/*
 * Runs one purchasable factory. It prices and applies level purchases, grows per-cycle profit and
 * bundle count at the counts in BonusGiver, and drives an Animator whose bool flags follow the
 * current bundle count. Pricing and buying share state through levelIncrement: reading
 * NextStoreCost sets how many levels the next BuyStore and NextBaseProfit will use, so the price
 * must be read before buying. Production runs either by a click, which chains AnimationClickStart,
 * SetBackToFalse and SetBackFalseOther through timed Invoke calls, or, once a manager is unlocked,
 * by PlayAnimations leaving the flags set. Each OnFabricMade event from fabricEventHandler adds
 * output to BotsProduced and fires OnUpdateBotsAmount.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class BusinessHandler : MonoBehaviour
{
    public delegate void UpdateProfit();

    public static event UpdateProfit OnUpdateProfit;

    public delegate void UpdateBotsAmount();

    /// <summary>
    /// Raised after every change to BotsProduced made in this class, so listeners can refresh the
    /// shown total.
    /// </summary>
    public static event UpdateBotsAmount OnUpdateBotsAmount;

    /// <summary>
    /// Number of levels the next purchase buys. The NextStoreCost getter writes it, and BuyStore
    /// and NextBaseProfit read it; 0, left by single mode, counts as one level.
    /// </summary>
    public int levelIncrement;
    /// <summary>
    /// Ascending level counts that grant a bonus. BusinessInfo.BonusGivingLevelBots indexes the
    /// next one, and the last entry, 100, caps every multi-level price loop.
    /// </summary>
    public int[] BonusGiver = new int[4] { 10, 25, 50, 100 };
    public BusinessModel BusinessInfo;
    public Animator myAnimator;
    public FabricEvents fabricEventHandler;
    /// <summary>
    /// Cleared in Start and set by StartTimer once BusinessCount is positive.
    /// </summary>
    bool _startTimer;

    public BusinessHandler()
    {
        // Gives the component a BusinessModel so BusinessInfo is not null at construction.
        BusinessInfo = new BusinessModel();
    }

    /// <summary>
    /// Price of one level at the current count: BaseCost times CostMultiplier to the power
    /// BusinessCount, e.g. 4 × 1.07² ≈ 4.58 at count 2.
    /// </summary>
    public double OneLevelCost()
    {
        return BusinessInfo.BaseCost * (Mathf.Pow(BusinessInfo.CostMultiplier, BusinessInfo.BusinessCount));
    }

    /// <summary>
    /// Price of the next purchase for the mode in xWhatFactory: 1, 10, 50, or any other value
    /// meaning as many levels as the balance covers. As a side effect it sets levelIncrement to the
    /// number of levels that price covers.
    /// </summary>
    public double NextStoreCost
    {
        get
        {
            double cost = 0;

            if (GameHandler.instance.xWhatFactory == 1)
            {
                // Single mode leaves levelIncrement at 0, which BuyStore and NextBaseProfit treat
                // as one level.
                levelIncrement = 0;
                cost = BusinessInfo.BaseCost * Mathf.Pow(BusinessInfo.CostMultiplier,
                           BusinessInfo.BusinessCount);
                return cost;
            }

            if (GameHandler.instance.xWhatFactory == 10)
            {
                cost = 0;
                levelIncrement = 0;
                // Sums level prices from the current count upward, stopping after 10 levels or
                // when the count would pass 100. At count 95 it sums counts 95 to 99 and
                // levelIncrement ends at 5.
                while (levelIncrement < 10 && levelIncrement + BusinessInfo.BusinessCount < BonusGiver[BonusGiver.Length - 1])
                {
                    cost += BusinessInfo.BaseCost * Mathf.Pow(
                                BusinessInfo.CostMultiplier,
                                BusinessInfo.BusinessCount + levelIncrement);
                    levelIncrement++;
                }

                // An empty sum, as when the count has already reached 100, falls back to the
                // single-level price. levelIncrement is then forced to 1, so BuyStore sees 101 and
                // refuses.
                if (cost == 0)
                {
                    cost += BusinessInfo.BaseCost * Mathf.Pow(
                                BusinessInfo.CostMultiplier,
                                BusinessInfo.BusinessCount);
                }

                if (levelIncrement == 0)
                {
                    levelIncrement = 1;
                }

                return cost;
            }

            if (GameHandler.instance.xWhatFactory == 50)
            {
                cost = 0;
                levelIncrement = 0;
                // Same as the ×10 branch, with a cap of 50 levels.
                while (levelIncrement < 50 && levelIncrement + BusinessInfo.BusinessCount < BonusGiver[BonusGiver.Length - 1])
                {
                    cost += BusinessInfo.BaseCost * Mathf.Pow(
                                BusinessInfo.CostMultiplier,
                                BusinessInfo.BusinessCount + levelIncrement);
                    levelIncrement++;
                }

                if (cost == 0)
                {
                    cost += BusinessInfo.BaseCost * Mathf.Pow(
                                BusinessInfo.CostMultiplier,
                                BusinessInfo.BusinessCount);
                }

                if (levelIncrement == 0)
                {
                    levelIncrement = 1;
                }

                return cost;
            }

            // Any other mode buys consecutive levels while the running total stays within
            // CurrentBalanceOfMoney, still capped at a count of 100.
            cost = 0;
            levelIncrement = 0;
            // With a balance of 10 and level prices 4, 4.28 and 4.58, it takes two levels for 8.28
            // and stops because 12.86 exceeds 10.
            while (cost + (BusinessInfo.BaseCost * Mathf.Pow(
                       BusinessInfo.CostMultiplier,
                       BusinessInfo.BusinessCount + levelIncrement)) <=
                   GameHandler.instance.GameDataInHandler.CurrentBalanceOfMoney &&
                   levelIncrement + BusinessInfo.BusinessCount < BonusGiver[BonusGiver.Length - 1])
            {
                cost += BusinessInfo.BaseCost * Mathf.Pow(
                            BusinessInfo.CostMultiplier,
                            BusinessInfo.BusinessCount + levelIncrement);
                levelIncrement++;
            }

            // When not even one level is affordable, it returns the single-level price with
            // levelIncrement 1, so a price is still shown.
            if (cost == 0)
            {
                cost += BusinessInfo.BaseCost * Mathf.Pow(
                            BusinessInfo.CostMultiplier,
                            BusinessInfo.BusinessCount);
            }

            if (levelIncrement == 0)
            {
                levelIncrement = 1;
            }

            return cost;
        }
    }


    /// <summary>
    /// Looks up this business's manager by BusinessId in the saved game data. With no match it
    /// returns a default ManagerModel, created anew on every read.
    /// </summary>
    public ManagerModel Manager
    {
        get
        {
            ManagerModel manager =
                PersistData.instance.GameData.Managers.FirstOrDefault(t => t.BusinessId == BusinessInfo.Id);
            if (manager != null)
            {
                return manager;
            }

            return new ManagerModel();
        }
    }

    private void Awake()
    {

    }

    void OnEnable()
    {
        // Pairs with the unsubscribe in OnDisable, so re-enabling does not add a second handler
        // from this component.
        fabricEventHandler.OnFabricMade += AnimationAddThing;
    }

    private void OnDisable()
    {
        fabricEventHandler.OnFabricMade -= AnimationAddThing;
    }

    // Use this for initialization
    void Start()
    {
        _startTimer = false;
        // Animator speed is inverse to the cycle time, 5 / TimerInSeconds, so a 2.5-second cycle
        // plays at speed 2.
        myAnimator.speed = 5f / BusinessInfo.TimerInSeconds;
        // With a manager already unlocked, production resumes on its own at a random point of the
        // cycle instead of waiting for a click.
        if (BusinessInfo.ManagerUnlocked)
        {
            myAnimator.SetBool("assemble", true);
            myAnimator.SetBool("conveyorMove", true);
            PlayAnimationsStart();
        }
    }

    public void AnimationAddThing()
    {
        // Adds one cycle's output to BotsProduced: BaseProfit × TotalBundles × DoubleFabrics, e.g.
        // 3 × 2 × 2 = 12.
        BusinessInfo.BotsProduced +=
            (BusinessInfo.BaseProfit * (BusinessInfo.TotalBundles *
             GameHandler.instance.GameDataInHandler.DoubleFabrics));

        if (OnUpdateBotsAmount != null)
        {
            OnUpdateBotsAmount.Invoke();
        }
    }

    public void SetBotsProduced(double botsProduced)
    {
        BusinessInfo.BotsProduced = botsProduced;

        if (OnUpdateBotsAmount != null)
        {
            OnUpdateBotsAmount.Invoke();
        }
    }

    public void AddBotsProduced(double botsProduced)
    {
        BusinessInfo.BotsProduced += botsProduced;

        if (OnUpdateBotsAmount != null)
        {
            OnUpdateBotsAmount.Invoke();
        }
    }

    /// <summary>
    /// Arms the timer flag only once the business owns at least one level. Once set it stays set,
    /// and a count of zero or less leaves it false.
    /// </summary>
    public void StartTimer()
    {
        if (!_startTimer)
        {
            if (BusinessInfo.BusinessCount <= 0)
            {
                return;
            }

            _startTimer = true;
        }
    }

    public void AnimationClickStart()
    {
        // Manual production. Clicks while layer 1 is already in the assemble state do nothing;
        // otherwise assembling starts, and after TimerInSeconds SetBackToFalse takes over.
        if (!myAnimator.GetCurrentAnimatorStateInfo(1).IsName("assemble"))
        {
            // Before the tutorial is finished, the click is reported to the object tagged
            // tutorial, which must exist and carry a Tutorial component.
            if (!GameHandler.instance.GameDataInHandler.TutorialWatched)
            {
                Tutorial tut = GameObject.FindGameObjectWithTag("tutorial").GetComponent<Tutorial>();
                tut.clicked = true;
            }

            myAnimator.SetBool("assemble", true);
            Invoke("SetBackToFalse", BusinessInfo.TimerInSeconds);
        }
    }

    void SetBackToFalse()
    {
        // Second step of a manual cycle, run TimerInSeconds after the click.
        if (!BusinessInfo.ManagerUnlocked)
        {
            myAnimator.SetBool("assemble", false);
            // Sets the flag that matches the bundle count. The final branch covers 5 and also any
            // count outside 1 to 4, such as 0.
            if (BusinessInfo.TotalBundles == 1)
            {
                myAnimator.SetBool("animationStart", true);
            }
            else if (BusinessInfo.TotalBundles == 2)
            {
                myAnimator.SetBool("animationStart", false);
                myAnimator.SetBool("animationStart2B", true);
            }
            else if (BusinessInfo.TotalBundles == 3)
            {
                myAnimator.SetBool("animationStart3B", true);
                myAnimator.SetBool("animationStart2B", false);
                myAnimator.SetBool("animationStart", false);
            }
            else if (BusinessInfo.TotalBundles == 4)
            {
                myAnimator.SetBool("animationStart4B", true);
                myAnimator.SetBool("animationStart3B", false);
                myAnimator.SetBool("animationStart2B", false);
                myAnimator.SetBool("animationStart", false);
            }
            else
            {
                myAnimator.SetBool("animationStart5B", true);
                myAnimator.SetBool("animationStart4B", false);
                myAnimator.SetBool("animationStart3B", false);
                myAnimator.SetBool("animationStart2B", false);
                myAnimator.SetBool("animationStart", false);
            }

            StartTimer();
            myAnimator.SetBool("conveyorMove", true);
            // After another TimerInSeconds, SetBackFalseOther clears the conveyor and bundle
            // flags, ending the cycle.
            Invoke("SetBackFalseOther", BusinessInfo.TimerInSeconds);
        }
        else
        {
            // If a manager was bought during the cycle, assembling stays on and the continuous
            // path takes over.
            myAnimator.SetBool("assemble", true);
            Invoke("PlayAnimations", BusinessInfo.TimerInSeconds);
        }
    }

    void SetBackFalseOther()
    {
        // Final step of a manual cycle: clearing the conveyor and every bundle flag lets the next
        // click start from no active flag.
        myAnimator.SetBool("conveyorMove", false);
        myAnimator.SetBool("animationStart5B", false);
        myAnimator.SetBool("animationStart4B", false);
        myAnimator.SetBool("animationStart3B", false);
        myAnimator.SetBool("animationStart2B", false);
        myAnimator.SetBool("animationStart", false);
    }

    public void UnlockManager()
    {
        // Needs the manager still locked and enough money for Manager.Cost. It deducts that cost
        // as a negative balance change and starts continuous production after one cycle. The
        // not-enough-gold message also shows when the manager is already unlocked.
        if (!BusinessInfo.ManagerUnlocked && GameHandler.instance.CanBuy(Manager.Cost))
        {
            AudioHandler.instance.PlayOtherClickSfx();
            BusinessInfo.ManagerUnlocked = true;
            GameHandler.instance.AddToMoneyBalance(-Manager.Cost);
            myAnimator.SetBool("assemble", true);
            Invoke("PlayAnimations", BusinessInfo.TimerInSeconds);
        }
        else
        {
            GameUI.instance.ShowNotEnoughGold();
        }
    }

    void PlayAnimations()
    {
        // Continuous production for a managed business. It sets assemble, conveyor and the bundle
        // flag, and for two or more bundles clears the lower flags; nothing in this method clears
        // them again.
        StartTimer();
        myAnimator.SetBool("assemble", true);
        myAnimator.SetBool("conveyorMove", true);
        if (BusinessInfo.TotalBundles == 1)
        {
            myAnimator.SetBool("animationStart", true);
        }
        else if (BusinessInfo.TotalBundles == 2)
        {
            myAnimator.SetBool("animationStart", false);
            myAnimator.SetBool("animationStart2B", true);
        }
        else if (BusinessInfo.TotalBundles == 3)
        {
            myAnimator.SetBool("animationStart3B", true);
            myAnimator.SetBool("animationStart2B", false);
            myAnimator.SetBool("animationStart", false);
        }
        else if (BusinessInfo.TotalBundles == 4)
        {
            myAnimator.SetBool("animationStart4B", true);
            myAnimator.SetBool("animationStart3B", false);
            myAnimator.SetBool("animationStart2B", false);
            myAnimator.SetBool("animationStart", false);
        }
        else
        {
            myAnimator.SetBool("animationStart5B", true);
            myAnimator.SetBool("animationStart4B", false);
            myAnimator.SetBool("animationStart3B", false);
            myAnimator.SetBool("animationStart2B", false);
            myAnimator.SetBool("animationStart", false);
        }
    }

    void PlayAnimationsStart()
    {
        // Picks a random offset between 0 and TimerInSeconds. It then jumps the layer-0 state for
        // the bundle count to that many seconds in, so the cycle resumes partway through.
        BusinessInfo.TimerCurrent = Random.Range(0f, BusinessInfo.TimerInSeconds);
        StartTimer();
        if (BusinessInfo.TotalBundles == 1)
        {
            myAnimator.SetBool("animationStart", true);
            myAnimator.PlayInFixedTime("shop1_1B", 0, BusinessInfo.TimerCurrent);
        }
        else if (BusinessInfo.TotalBundles == 2)
        {
            myAnimator.SetBool("animationStart", false);
            myAnimator.SetBool("animationStart2B", true);
            myAnimator.PlayInFixedTime("shop1_2B", 0, BusinessInfo.TimerCurrent);
        }
        else if (BusinessInfo.TotalBundles == 3)
        {
            myAnimator.SetBool("animationStart3B", true);
            myAnimator.SetBool("animationStart2B", false);
            myAnimator.SetBool("animationStart", false);
            myAnimator.PlayInFixedTime("shop1_3B", 0, BusinessInfo.TimerCurrent);
        }
        else if (BusinessInfo.TotalBundles == 4)
        {
            myAnimator.SetBool("animationStart4B", true);
            myAnimator.SetBool("animationStart3B", false);
            myAnimator.SetBool("animationStart2B", false);
            myAnimator.SetBool("animationStart", false);
            myAnimator.PlayInFixedTime("shop1_4B", 0, BusinessInfo.TimerCurrent);
        }
        else
        {
            myAnimator.SetBool("animationStart5B", true);
            myAnimator.SetBool("animationStart4B", false);
            myAnimator.SetBool("animationStart3B", false);
            myAnimator.SetBool("animationStart2B", false);
            myAnimator.SetBool("animationStart", false);
            myAnimator.PlayInFixedTime("shop_5B", 0, BusinessInfo.TimerCurrent);
        }
    }

    /// <summary>
    /// Applies the purchase priced by NextStoreCost: it raises the count, multiplies base profit
    /// and applies threshold bonuses. No money is taken in this method.
    /// </summary>
    public void BuyStore()
    {
        // A purchase that would take the count past 100 is refused. It relies on levelIncrement
        // from the last NextStoreCost read; single mode's 0 is counted as the one level it buys.
        if (BusinessInfo.BusinessCount + System.Math.Max(levelIncrement, 1) > 100)
        {
            Debug.Log("Max LEVEL");
            return;
        }

        // Single mode adds exactly one level; every other mode adds the levelIncrement left by
        // NextStoreCost.
        if (GameHandler.instance.xWhatFactory == 1)
        {
            BusinessInfo.BusinessCount += 1;
        }
        else if (GameHandler.instance.xWhatFactory == 10)
        {
            BusinessInfo.BusinessCount += levelIncrement;
        }
        else if (GameHandler.instance.xWhatFactory == 50)
        {
            BusinessInfo.BusinessCount += levelIncrement;
        }
        else
        {
            BusinessInfo.BusinessCount += levelIncrement;
        }

        // NextBaseProfit uses the same levelIncrement, so BaseProfit becomes BaseProfit ×
        // ProfitMultiplier^levels. For example, 10 with a multiplier of 1.1 over 2 levels becomes
        // 12.1.
        BusinessInfo.BaseProfit += NextBaseProfit;

        // Bonuses apply once the count reaches the threshold at BonusGivingLevelBots. The loop
        // counts every threshold from that index up that the new count meets; index 0 and a count
        // of 27 meet 10 and 25, giving 2.
        if (BusinessInfo.BusinessCount >= BonusGiver[BusinessInfo.BonusGivingLevelBots])
        {
            int thresholdsCrossed = 0;
            for (int i = BusinessInfo.BonusGivingLevelBots; i < BonusGiver.Length; ++i)
            {
                if (BusinessInfo.BusinessCount >= BonusGiver[i])
                {
                    thresholdsCrossed++;
                }
            }

            if (thresholdsCrossed == 0)
            {
                thresholdsCrossed = 1;
            }

            // Each crossed threshold multiplies the cycle time by AssemblingTimeMinus, divides
            // conveyor speed by it and adds one bundle. Two crossings with a factor of 0.5 quarter
            // the timer.
            if (thresholdsCrossed >= 2)
            {
                BusinessInfo.TimerInSeconds *= Mathf.Pow(BusinessInfo.AssemblingTimeMinus, thresholdsCrossed);
                BusinessInfo.ConveyerSpeed /= (float)System.Math.Pow(BusinessInfo.AssemblingTimeMinus, thresholdsCrossed);
                BusinessInfo.TotalBundles += thresholdsCrossed;
            }
            else
            {
                BusinessInfo.TimerInSeconds *= BusinessInfo.AssemblingTimeMinus;
                BusinessInfo.ConveyerSpeed /= BusinessInfo.AssemblingTimeMinus;
                BusinessInfo.TotalBundles += 1;
            }

            // For a managed business, the running animation's bundle flag is switched here to
            // match the new count.
            if (BusinessInfo.ManagerUnlocked)
            {
                if (BusinessInfo.TotalBundles == 1)
                {
                    myAnimator.SetBool("animationStart3B", false);
                    myAnimator.SetBool("animationStart2B", false);
                    myAnimator.SetBool("animationStart", true);
                }
                else if (BusinessInfo.TotalBundles == 2)
                {
                    myAnimator.SetBool("animationStart3B", false);
                    myAnimator.SetBool("animationStart", false);
                    myAnimator.SetBool("animationStart2B", true);
                }
                else if (BusinessInfo.TotalBundles == 3)
                {
                    myAnimator.SetBool("animationStart3B", true);
                    myAnimator.SetBool("animationStart2B", false);
                    myAnimator.SetBool("animationStart", false);
                }
                else if (BusinessInfo.TotalBundles == 4)
                {
                    myAnimator.SetBool("animationStart4B", true);
                    myAnimator.SetBool("animationStart3B", false);
                    myAnimator.SetBool("animationStart2B", false);
                    myAnimator.SetBool("animationStart", false);
                }
                else
                {
                    myAnimator.SetBool("animationStart5B", true);
                    myAnimator.SetBool("animationStart4B", false);
                    myAnimator.SetBool("animationStart3B", false);
                    myAnimator.SetBool("animationStart2B", false);
                    myAnimator.SetBool("animationStart", false);
                }
            }

            // The index advances past the crossed thresholds only while it stays inside the array.
            // Any purchase that reaches 100 leaves it where it was.
            if (BonusGiver.Length > BusinessInfo.BonusGivingLevelBots + thresholdsCrossed)
            {
                BusinessInfo.BonusGivingLevelBots += thresholdsCrossed;
            }
        }

        // Recomputes speed from the possibly shortened timer: 5 seconds gives 1 and 2.5 seconds
        // gives 2.
        myAnimator.speed = 5f / BusinessInfo.TimerInSeconds;
    }

    /// <summary>
    /// Extra base profit one purchase adds: BaseProfit × ProfitMultiplier^levels − BaseProfit.
    /// levels comes from levelIncrement, with 0 read as 1; e.g. 10 × 1.1² − 10 = 2.1. It depends
    /// only on BaseProfit and levelIncrement, so reading it before BuyStore previews the gain.
    /// </summary>
    public double NextBaseProfit
    {
        get
        {
            int x = levelIncrement;
            if (x == 0)
            {
                x = 1;
            }

            return BusinessInfo.BaseProfit *
                Mathf.Pow((float)BusinessInfo.ProfitMultiplier,
                    x) - BusinessInfo.BaseProfit;
        }
    }
}
