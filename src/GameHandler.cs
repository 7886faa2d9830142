/*
 * Holds the player's saved game state (GameDataInHandler) and exposes one global instance through
 * which other scripts read and change it, mostly through thin set and add wrappers over single
 * fields. Upgrade pricing for cargo ships and bots is computed on demand from a base price, a
 * per-level cost multiplier, the current level and a level cap taken from the last entry of a
 * bonus-level array. The buy-amount fields xWhatCargo and xWhatBots select how many levels are
 * priced, and the pricing getters store that level count in a public field as a side effect.
 * Balance changes raise the static OnUpdateBalance event so subscribers can refresh. On Awake a
 * coroutine probes the network once and records the result in connected.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Newtonsoft.Json;
using System;
using UnityEngine.Networking;

public class GameHandler : MonoBehaviour 
{
    /// <summary>
    /// Static, so subscribers can attach before or without a reference to the instance; raised by
    /// Start, SetMoneyBalance and AddToMoneyBalance, each of which checks for null first because
    /// invoking an event with no subscribers would throw.
    /// </summary>
    public static event UpdateBalance OnUpdateBalance;  
    
    /// <summary>
    /// Set by the first GameHandler to run Awake; a later instance leaves it pointing at the first
    /// one.
    /// </summary>
    public static GameHandler instance;

    public GameDataModel GameDataInHandler;

    [Header("VERSIONS")]
    public bool rewardedVersion;
    public bool interstitialVersion;

    public int activeFactoryUpgradeWindowID;
    
    /// <summary>
    /// Written as a side effect of reading NextCargoCost: the number of cargo levels the returned
    /// price covers, never left at 0. Read the property first, then this field, so the two stay
    /// paired.
    /// </summary>
    public int cargoShipLevelIncrement;
    /// <summary>
    /// Bot counterpart of cargoShipLevelIncrement, written by each read of NextBotUpgradeCost.
    /// </summary>
    public int botslevelIncrement;

    /// <summary>
    /// Stays false until CheckConnection finishes, so code that reads it early sees "not
    /// connected".
    /// </summary>
    public bool connected;

    public delegate void UpdateBalance();

    
    /// <summary>
    /// Filled in Start from the children of the object tagged "ListPanel"; null before Start runs.
    /// </summary>
    public BusinessHandler[] businessHandlers;

    /// <summary>
    /// Kept on the handler rather than in GameDataInHandler, and changed only through SetTakenCargo
    /// and AddTakenCargo.
    /// </summary>
    public double TakenCargo { get; private set; }

    [Header("Other")]
    public float adsInterval = 60;

    /// <summary>
    /// Buy-amount selectors read by the pricing getters: 1, 10 and 50 price that many levels, and
    /// any other value prices as many levels as the current balance covers.
    /// </summary>
    public int xWhatCargo = 1;
    public int xWhatFactory = 1;
    public int xWhatBots = 1;

    /// <summary>
    /// The connection probe starts on every instance, including one that did not become the
    /// singleton.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
            StartCoroutine(CheckConnection());
    }

    /// <summary>
    /// Sends one GET request and waits for it; any network or HTTP error sets connected to false
    /// and logs the error text, otherwise it sets true.
    /// </summary>
    IEnumerator CheckConnection()
    {
        UnityWebRequest www = UnityWebRequest.Get("http://google.com");
        yield return www.SendWebRequest();
        if (www.isNetworkError || www.isHttpError)
        {
            connected = false;
            Debug.Log(www.error);
        }
        else
        {
            connected = true;
            Debug.Log("Connected!");
        }
        // Releases the request's native resources once the result has been read.
        www.Dispose();
    }

    /// <summary>
    /// Getter with a side effect: besides returning the cost it sets cargoShipLevelIncrement. Level
    /// n costs CargoInitialPrice * CargoCostMultiplier^n, and levels stop at the last entry of
    /// BonusGiverCargo, which must therefore be a non-empty array.
    /// </summary>
    public double NextCargoCost
    {
        get
        {
            // Single-level mode ignores the level cap and always prices exactly one level.
            if (xWhatCargo == 1)
            {
                cargoShipLevelIncrement = 1;
                return GameDataInHandler.CargoInitialPrice * System.Math.Pow(GameDataInHandler.CargoCostMultiplier, GameDataInHandler.CargoLevel);
            }
            else if (xWhatCargo == 10)
            {
                double _price = 0;
                cargoShipLevelIncrement = 0;
                // Sums consecutive level costs until 10 levels or the cap. Example: price 100,
                // multiplier 2, level 3, cap 5 adds 800 (level 3) and 1600 (level 4), then stops
                // at 5, returning 2400 with an increment of 2.
                while (cargoShipLevelIncrement < 10 && cargoShipLevelIncrement + GameDataInHandler.CargoLevel < GameDataInHandler.BonusGiverCargo[GameDataInHandler.BonusGiverCargo.Length - 1])
                {
                    _price += GameDataInHandler.CargoInitialPrice * System.Math.Pow(GameDataInHandler.CargoCostMultiplier, GameDataInHandler.CargoLevel + cargoShipLevelIncrement);
                    cargoShipLevelIncrement++;
                }
                // At or past the cap the loop adds nothing, so the price falls back to the cost of
                // a single level at the current level.
                if (_price == 0)
                {
                    _price = GameDataInHandler.CargoInitialPrice * System.Math.Pow(GameDataInHandler.CargoCostMultiplier, GameDataInHandler.CargoLevel);
                }
                // Keeps the reported count at least 1 to match that single-level fallback price.
                if (cargoShipLevelIncrement == 0)
                {
                    cargoShipLevelIncrement = 1;
                }
                return _price;
            }
            else if (xWhatCargo == 50)
            {
                double _price = 0;
                cargoShipLevelIncrement = 0;
                while (cargoShipLevelIncrement < 50 && cargoShipLevelIncrement + GameDataInHandler.CargoLevel < GameDataInHandler.BonusGiverCargo[GameDataInHandler.BonusGiverCargo.Length - 1])
                {
                    _price += GameDataInHandler.CargoInitialPrice * System.Math.Pow(GameDataInHandler.CargoCostMultiplier, GameDataInHandler.CargoLevel + cargoShipLevelIncrement);
                    cargoShipLevelIncrement++;
                }
                if (_price == 0)
                {
                    _price = GameDataInHandler.CargoInitialPrice * System.Math.Pow(GameDataInHandler.CargoCostMultiplier, GameDataInHandler.CargoLevel);
                }
                if (cargoShipLevelIncrement == 0)
                {
                    cargoShipLevelIncrement = 1;
                }
                return _price;
            }
            else
            {
                // Max-affordable mode: adds levels while the running total plus the next level's
                // cost still fits in CurrentBalanceOfMoney and the cap is not reached.
                cargoShipLevelIncrement = 0;
                double _price = 0;
                // Example: balance 2000, price 100, multiplier 2, level 3: 800 fits, then 800 +
                // 1600 = 2400 does not, so the price is 800 with an increment of 1. With a balance
                // of 500 nothing fits, and the fallback below returns 800, which CanBuy then
                // rejects.
                while (_price + GameDataInHandler.CargoInitialPrice * System.Math.Pow(GameDataInHandler.CargoCostMultiplier, GameDataInHandler.CargoLevel + cargoShipLevelIncrement) <= GameDataInHandler.CurrentBalanceOfMoney && cargoShipLevelIncrement + GameDataInHandler.CargoLevel < GameDataInHandler.BonusGiverCargo[GameDataInHandler.BonusGiverCargo.Length - 1])
                {
                    _price += GameDataInHandler.CargoInitialPrice * System.Math.Pow(GameDataInHandler.CargoCostMultiplier, GameDataInHandler.CargoLevel + cargoShipLevelIncrement);
                    cargoShipLevelIncrement++;
                }
                if (_price == 0)
                {
                    _price = GameDataInHandler.CargoInitialPrice * System.Math.Pow(GameDataInHandler.CargoCostMultiplier, GameDataInHandler.CargoLevel);
                }
                if (cargoShipLevelIncrement == 0)
                {
                    cargoShipLevelIncrement = 1;
                }
                return _price;
            }
        }
    }
    /// <summary>
    /// Cost of the next single cargo level, independent of xWhatCargo and with no side effect on
    /// cargoShipLevelIncrement.
    /// </summary>
    public double FirstLevelPriceCargo()
    {
        return GameDataInHandler.CargoInitialPrice * System.Math.Pow(GameDataInHandler.CargoCostMultiplier, GameDataInHandler.CargoLevel);
    }
    public double FirstLevelPriceBots()
    {
        return GameDataInHandler.BotsInitialPrice * System.Math.Pow(GameDataInHandler.BotsCostMultiplier, GameDataInHandler.BotsLevel);
    }
    /// <summary>
    /// Same pricing scheme as NextCargoCost, but for bots: it uses the Bots price, multiplier and
    /// level, caps at the last entry of BonusGiverPlanet, and writes botslevelIncrement.
    /// </summary>
    public double NextBotUpgradeCost
    {
        get
        {
            if (xWhatBots == 1)
            {
                botslevelIncrement = 1;
                return GameDataInHandler.BotsInitialPrice * System.Math.Pow(GameDataInHandler.BotsCostMultiplier, GameDataInHandler.BotsLevel);
            }
            else if (xWhatBots == 10)
            {
                double _price = 0;
                botslevelIncrement = 0;
                // Example: BotsInitialPrice 50, multiplier 1.5, level 0, cap 2 sums 50 + 75 = 125
                // and sets the increment to 2.
                while (botslevelIncrement < 10 && botslevelIncrement + GameDataInHandler.BotsLevel < GameDataInHandler.BonusGiverPlanet[GameDataInHandler.BonusGiverPlanet.Length - 1])
                {
                    _price += GameDataInHandler.BotsInitialPrice * System.Math.Pow(GameDataInHandler.BotsCostMultiplier, GameDataInHandler.BotsLevel + botslevelIncrement);
                    botslevelIncrement++;
                }
                if (_price == 0)
                {
                    _price = GameDataInHandler.BotsInitialPrice * System.Math.Pow(GameDataInHandler.BotsCostMultiplier, GameDataInHandler.BotsLevel);
                }
                if (botslevelIncrement == 0)
                {
                    botslevelIncrement = 1;
                }
                return _price;
            }
            else if (xWhatBots == 50)
            {
                double _price = 0;
                botslevelIncrement = 0;
                while (botslevelIncrement < 50 && botslevelIncrement + GameDataInHandler.BotsLevel < GameDataInHandler.BonusGiverPlanet[GameDataInHandler.BonusGiverPlanet.Length - 1])
                {
                    _price += GameDataInHandler.BotsInitialPrice * System.Math.Pow(GameDataInHandler.BotsCostMultiplier, GameDataInHandler.BotsLevel + botslevelIncrement);
                    botslevelIncrement++;
                }
                if (_price == 0)
                {
                    _price = GameDataInHandler.BotsInitialPrice * System.Math.Pow(GameDataInHandler.BotsCostMultiplier, GameDataInHandler.BotsLevel);
                }
                if (botslevelIncrement == 0)
                {
                    botslevelIncrement = 1;
                }
                return _price;
            }
            else
            {
                botslevelIncrement = 0;
                double _price = 0;
                // As in the cargo case, the loop stops at the first level that would push the
                // running total above the balance, even if later levels would also be capped.
                while (_price + GameDataInHandler.BotsInitialPrice * System.Math.Pow(GameDataInHandler.BotsCostMultiplier, GameDataInHandler.BotsLevel + botslevelIncrement) <= GameDataInHandler.CurrentBalanceOfMoney && botslevelIncrement + GameDataInHandler.BotsLevel < GameDataInHandler.BonusGiverPlanet[GameDataInHandler.BonusGiverPlanet.Length - 1])
                {
                    _price += GameDataInHandler.BotsInitialPrice * System.Math.Pow(GameDataInHandler.BotsCostMultiplier, GameDataInHandler.BotsLevel + botslevelIncrement);
                    botslevelIncrement++;
                }
                if (_price == 0)
                {
                    _price = GameDataInHandler.BotsInitialPrice * System.Math.Pow(GameDataInHandler.BotsCostMultiplier, GameDataInHandler.BotsLevel);
                }
                if (botslevelIncrement == 0)
                {
                    botslevelIncrement = 1;
                }
                return _price;
            }
        }
    }
    
    /// <summary>
    /// Raises OnUpdateBalance once so subscribers that attached during Awake show the loaded
    /// balance.
    /// </summary>
    void Start()
    {
        if (OnUpdateBalance != null)
        {
            OnUpdateBalance();
            
        }
        
        // Throws if no object carries the "ListPanel" tag; only BusinessHandler components under
        // that object are collected.
        businessHandlers = GameObject.FindGameObjectWithTag("ListPanel").GetComponentsInChildren<BusinessHandler>();
                
        int val = UnityEngine.EventSystems.EventSystem.current.pixelDragThreshold;
        // Scales the drag threshold by screen density relative to 160 dpi and never lowers it.
        // Example: a threshold of 5 at 480 dpi becomes 15, while at 100 dpi the scaled value 3
        // loses to the original 5.
        UnityEngine.EventSystems.EventSystem.current.pixelDragThreshold = Math.Max(val, (int)(val * Screen.dpi / 160f));
    }

    /// <summary>
    /// Estimates the money earned over time units of mining, and returns 0 unless PlanetManager is
    /// set.
    /// </summary>
    public double InstantCash(double time)
    {
        double income = 0;
        if (GameDataInHandler.PlanetManager)
        {
            // Per-unit mining output: load capacity times prestige points, divided by mining time,
            // times the number of bots. Example: 10 * 2 / 4 * 3 = 15.
            var minedRate = GameDataInHandler.BotsLoadCap * GameDataInHandler.PrestigePoints / GameDataInHandler.BotsMiningTime * GameDataInHandler.BotsInPlanet;

            // TotalBoost is applied only when positive, so a boost of 0 leaves income unscaled
            // instead of zeroing it. Example: rate 15, price 1, other factors 1 and time 60 give
            // 900, or 1800 with TotalBoost 2.
            if (GameDataInHandler.TotalBoost > 0)
            {    
            income = minedRate * GameDataInHandler.PlanetMineralsPrice * GameDataInHandler.TotalBoost* GameDataInHandler.OfflineX2Booster  * GameDataInHandler.DoubleMineralsPrice * time;
            }

            else
            {
                income = minedRate * GameDataInHandler.PlanetMineralsPrice * GameDataInHandler.OfflineX2Booster * GameDataInHandler.DoubleMineralsPrice * time;
            }
        }
        return income; 
    }

    #region Balance
    /// <summary>
    /// Replaces the balance without touching PlayerWorth, then notifies subscribers.
    /// </summary>
    public void SetMoneyBalance(double amount)
        {
            GameDataInHandler.CurrentBalanceOfMoney = amount;
            if (OnUpdateBalance != null)
            {
                OnUpdateBalance();
            }
        }

    /// <summary>
    /// A negative amount is spending: it lowers the balance but does not reduce PlayerWorth.
    /// </summary>
    public void AddToMoneyBalance(double amount)
        {
        GameDataInHandler.CurrentBalanceOfMoney += amount;
        // Only earnings count toward PlayerWorth, so that total never falls through this method.
        if (amount > 0)
        {
            GameDataInHandler.PlayerWorth += amount;
        }
            if (OnUpdateBalance != null)
            {
                OnUpdateBalance();
            }
        }

    public void SetSuperCash(double amount)
    {
        GameDataInHandler.SuperCashBalance = amount;
    }

    /// <summary>
    /// Also refreshes the super cash label directly through GameUI.instance, which SetSuperCash
    /// does not.
    /// </summary>
    public void AddSuperCash(double amount)
    {
        GameDataInHandler.SuperCashBalance += amount;
        GameUI.instance.superCashText.text = MoneyFormat.Default(GameDataInHandler.SuperCashBalance);
    }
#endregion
    
#region Other
    public void SetChipsList(List<ChipsModel> ch)
    {
        GameDataInHandler.Chips = ch;
    }

    /// <summary>
    /// Creates the list on first use, so the first chip can be added to freshly loaded data.
    /// </summary>
    public void AddChipsToList(ChipsModel ch)
    {
        if (GameDataInHandler.Chips == null)
        {
            GameDataInHandler.Chips = new List<ChipsModel>();
        }
        GameDataInHandler.Chips.Add(ch);
    }

    /// <summary>
    /// Does not create the list the way AddChipsToList does, so Chips must already exist; a chip
    /// that is not present is left as is.
    /// </summary>
    public void RemoveChipsFromList(ChipsModel ch)
    {
        GameDataInHandler.Chips.Remove(ch);
    }

    public void SetLanguage(string lang)
    {
        GameDataInHandler.Language = lang;
    }

    public void Setx2Chip(ChipsModel ch)
    {
        GameDataInHandler.x2Chip = ch;
    }

    public void Setx4Chip(ChipsModel ch)
    {
        GameDataInHandler.x4Chip = ch;
    }

    public void Setx10Chip(ChipsModel ch)
    {
        GameDataInHandler.x10Chip = ch;
    }

    public void Setx50Chip(ChipsModel ch)
    {
        GameDataInHandler.x50Chip = ch;
    }

    public void SetTotalBoost(int amount)
    {   
        GameDataInHandler.TotalBoost = amount;
    }
    
    /// <summary>
    /// TotalBoost is the optional income multiplier that InstantCash applies when it is above 0.
    /// </summary>
    public void AddTotalBoost(int amount)
    {
        GameDataInHandler.TotalBoost += amount;
    }

    public void SetTimeStampGift(DateTime dateTime)
    {
        GameDataInHandler.TimeStampGift = dateTime;
    }
    public void SetTimeStampDailyDelivery(DateTime dateTime)
    {
        GameDataInHandler.TimeStampDailyDelivery = dateTime;
    }
    public void SetTimeStampPremiumDelivery(DateTime dateTime)
    {
        GameDataInHandler.TimeStampPremiumDelivery = dateTime;
    }

    public void SetDaysLeftDailyDelivery(int days)
    {
        GameDataInHandler.DaysLeftDailyDelivery = days;
    }
    /// <summary>
    /// Subtracts without a lower bound, so the count can go negative.
    /// </summary>
    public void RemoveDaysLeftDailyDelivery(int day)
    {
        GameDataInHandler.DaysLeftDailyDelivery -= day;
    }

    public void SetDaysLeftPremiumDelivery(int days)
    {
        GameDataInHandler.DaysLeftPremiumDelivery = days;
    }
    public void RemoveDaysLeftPremiumDelivery(int day)
    {
        GameDataInHandler.DaysLeftPremiumDelivery -= day;
    }

    public void SetDailyDeliveryCash(double am)
    {
        GameDataInHandler.DailyDeliveryCash = am;
    }
    public void AddDailyDeliveryCash(double am)
    {
        GameDataInHandler.DailyDeliveryCash += am;
    }

    public void SetPremiumDeliveryCash(double am)
    {
        GameDataInHandler.PremiumDeliveryCash = am;
    }
    public void AddPremiumDeliveryCash(double am)
    {
        GameDataInHandler.PremiumDeliveryCash += am;
    }
    
    public void SetRateUsLevel(int lvl)
    {
        GameDataInHandler.RateUsLevel = lvl;
    }
    public void SetPrestigeCost(double amount)
    {
        GameDataInHandler.PrestigeCost = amount;
    }

    public void SetRatedBool(bool r)
    {   
        GameDataInHandler.Rated = r;
    }

    public void SetNotificationsEnabled(bool value){
         GameDataInHandler.NotificationsEnabled = value;}
    public void SetPrestigeCostMultiplier(double amount)
    {
        GameDataInHandler.PrestigeCostMultiplier = amount;
    }
    public void SetPresitgePointsMultipler(double amount)
    {
        GameDataInHandler.PrestigePointMultiplier = amount;
    }
    public void SetPrestigeLevel(double a)
    {   
        GameDataInHandler.PrestigeLevel = a;
    }
    public void AddPrestigeLevel(double a)
    {
        
        GameDataInHandler.PrestigeLevel += a;
    }
    
    public void SetPrestigePoints(double amount)
    {
        GameDataInHandler.PrestigePoints = amount;
    }
    /// <summary>
    /// PrestigePoints is a direct factor of the mining rate in InstantCash.
    /// </summary>
    public void AddPrestigePoints(double amount)
    {
        GameDataInHandler.PrestigePoints += amount;
    }
    public void SetPrestigeShown(bool shown)
    {

        GameDataInHandler.PrestigeShown = shown;
    }
    
     public void SetSkipPlanets(int nr)
    {
        GameDataInHandler.SkipPlanets = nr;
    }
    public void AddSkipPlanets(int nr)
    {
        GameDataInHandler.SkipPlanets += nr;
    }
    
    public void SetPlayerWorth(double amount)
    {
        GameDataInHandler.PlayerWorth = amount;
    }
    public void AddPlayerWorth(double amount)
    {
        GameDataInHandler.PlayerWorth += amount;
    }
    public void SetRewardedNr(int nr)
    {
        GameDataInHandler.RewardNr = nr;
    }
    public void AddRewardedNr(int add)
    {
        GameDataInHandler.RewardNr += add;
    }

    public void SetDoubleCargoTimer(float time)
    {
        GameDataInHandler.DoubleCargoSpeedTimer = time;
    }
    public void AddDoubleCargoTimer(float amount)
    {
        GameDataInHandler.DoubleCargoSpeedTimer += amount;
    }
    
    public void SetDoubleMineralsTimer(float time)
    {
        GameDataInHandler.DoubleMineralsPriceTimer = time;
    }
    public void AddDoubleMineralsTimter(float amount)
    {
        GameDataInHandler.DoubleMineralsPriceTimer += amount;
    }

    public void SetDoubleFabricsTimer(float time)
    {
        GameDataInHandler.DoubleFabricsTimer = time;
    }
    public void AddDoubleFabricsTimter(float amount)
    {
        GameDataInHandler.DoubleFabricsTimer += amount;
    }

    public void SetDoubleCargoSpeed(float speed)
    {
        GameDataInHandler.DoubleCargoSpeed =speed;
    }

    public void SetDoubleFabrics(double amount)
    {
        GameDataInHandler.DoubleFabrics =amount;
    }

    public void SetDoubleMineralsPrice(double amount)
    {
        GameDataInHandler.DoubleMineralsPrice =amount;
    }

    public void SetTutorialWatched(bool value)
    {
        GameDataInHandler.TutorialWatched = value;
    }
    
    /// <summary>
    /// A direct factor of InstantCash income in both of its branches.
    /// </summary>
    public void SetOfflineX2Booster(double val)
    {
        GameDataInHandler.OfflineX2Booster = val;
    }
    
    public void Setx2IncomeBooster (double val)
    {
        GameDataInHandler.IncomeX2Booster = val;
    }
#endregion

#region Cargo

    public void SetMaxCargoTransfer(double amount)
        {
            GameDataInHandler.CargoTransferAmount = amount;
        }

    /// <summary>
    /// Changes only the handler's own TakenCargo, not GameDataInHandler.
    /// </summary>
    public void SetTakenCargo(double amount)
        {
            this.TakenCargo = amount;
        }

    public void AddTakenCargo(double amount)
        {
            this.TakenCargo += amount;
        }

    public void CargoManagerChange(bool value)
        {   
            GameDataInHandler.CargoManager = value;
        }

    public void SetCargoManagerPrice(double amount)
        {
            GameDataInHandler.CargoManagerPrice = amount;
        }

    public void SetCargoSpeedMultiplier(float amount)
        {
            GameDataInHandler.CargoSpeedMultiplier = amount;
        }

    public void SetCargoLoadSpeedMultiplier(float amount)
        {
        GameDataInHandler.CargoLoadSpeedMultiplier = amount;
        }
    
    public void SetCargoTransferAmountMultiplier(float amount)
        {  
        GameDataInHandler.CargoTransferAmountMultiplier = amount;
        }

    /// <summary>
    /// CargoLevel is the exponent in every cargo cost, so changing it changes NextCargoCost and
    /// FirstLevelPriceCargo.
    /// </summary>
    public void SetCargoLevel(int amount)
        {  
        GameDataInHandler.CargoLevel = amount;
        }
    public void AddCargoLevel(int amount)
        {  
        GameDataInHandler.CargoLevel += amount;
        }

    public void SetCargoInitialPrice(double amount)
        {  
        GameDataInHandler.CargoInitialPrice = amount;
        }

    /// <summary>
    /// Base of the exponential cargo cost: each level costs this factor times the previous one.
    /// </summary>
    public void SetCargoCostMultiplier(float amount)
        {  
        GameDataInHandler.CargoCostMultiplier = amount;
        }

    public void AddCargoCostMultiplier(float amount)
        {  
        GameDataInHandler.CargoCostMultiplier += amount;
        }
    public void SetCargoBonusGivingLevelIndex(int amount)
        {  
        GameDataInHandler.BonusGivingLevelIndexCargo = amount;
        }
    public void AddCargoBonusGivingLevelIndex(int amount)
        {  
        GameDataInHandler.BonusGivingLevelIndexCargo += amount;
        }

    public void SetCargoSpeed(float amount)
        {  
        GameDataInHandler.CargoSpeed = amount;
        }
    public void AddCargoSpeed(float amount)
        {  
        GameDataInHandler.CargoSpeed += amount;
        }

    public void SetCargoLoadSpeed(float amount)
        {  
        GameDataInHandler.CargoLoadSpeed = amount;
        }
    public void AddCargoLoadSpeed(float amount)
        {  
        GameDataInHandler.CargoLoadSpeed += amount;
        }

    public void AddCargoTransfer(double amount)
        {  
        GameDataInHandler.CargoTransferAmount += amount;
        }

    /// <summary>
    /// Its last element is the level cap for the multi-level cargo pricing loops; an empty array
    /// makes NextCargoCost throw.
    /// </summary>
    public void SetCargoBonusArray(int[] array)
        { 
        GameDataInHandler.BonusGiverCargo = array;

        }

#endregion

#region Planet
    /// <summary>
    /// BotsInPlanet multiplies the mining rate in InstantCash.
    /// </summary>
    public void SetBotsInPlanets(double amount)
        {  
            GameDataInHandler.BotsInPlanet = amount;
        }

    public void AddBotsToPlanet(double amount)
        {  
            GameDataInHandler.BotsInPlanet += amount;
        }
    
    public void SetActiveBots(int nr)
        {
            GameDataInHandler.ActiveBots = nr;
        }
    
    public void AddActiveBots(int nr)
        {
            GameDataInHandler.ActiveBots += nr;
        }

    public void SetMaxPlanet(int am)
        {
            GameDataInHandler.MaxPlanetReached = am;
        }

    public void SetPlanetNr(int amount)
        {  
            GameDataInHandler.PlanetNr = amount;
        }
    public void AddPlanetNr(int amount)
        {  
            GameDataInHandler.PlanetNr += amount;
        }
    public void SetMineBotsVisibleRatio(double amount)
        {  
            GameDataInHandler.MineBotsVisibleRatio = amount;
        }
    
    public void SetBotsMoveSpeed(double amount)
        {  
            GameDataInHandler.BotsMovingSpeed = amount;
        }
    public void SetCurrentPlanetPictureId(int id)
        {
            GameDataInHandler.CurrentPlanetPictureId = id;
        }
    public void AddBotsMoveSpeed(float amount)
        {  
            GameDataInHandler.BotsMovingSpeed += amount;
        }

    /// <summary>
    /// Writes BotsMiningTime, the divisor of the mining rate in InstantCash, so larger values lower
    /// income.
    /// </summary>
    public void SetBotsDiggingSpeed(float amount)
        {  
            GameDataInHandler.BotsMiningTime = amount;
        }
    public void AddBotsDiggingSpeed(float amount)
        {  
            GameDataInHandler.BotsMiningTime += amount;
        }
    
    public void SetBotsDiggingSpeedMultiplier(float amount)
        {  
            GameDataInHandler.BotsDiggingSpeedMultiplier = amount;
        }

    public void SetBotsInitialPrice(double amount)
        {  
            GameDataInHandler.BotsInitialPrice = amount;
        }

    public void SetBotsCostMultiplier(float amount)
        {  
            GameDataInHandler.BotsCostMultiplier = amount;
        }
    
    public void AddBotsCostMultiplier(float amount)
        {  
            GameDataInHandler.BotsCostMultiplier += amount;
        }
    
    public void SetBotsCapMultiplier(float amount)
        {  
            GameDataInHandler.BotsLoadCapMultiplier = amount;
        }

    public void SetBotsLoadCap(float amount)
        {  
            GameDataInHandler.BotsLoadCap = amount;
        }
    public void AddBotsLoadCap(float amount)
        {  
            GameDataInHandler.BotsLoadCap += amount;
        }

    /// <summary>
    /// BotsLevel is the exponent in bot upgrade costs.
    /// </summary>
    public void SetBotsLevel(int amount)
        {  
            GameDataInHandler.BotsLevel = amount;
        }
    public void AddBotsLevel(int amount)
        {  
            GameDataInHandler.BotsLevel += amount;
        }

    public void SetBotsBonusLevelIndex(int amount)
        {  
            GameDataInHandler.BotsBonusLevel = amount;
        }
    public void AddBotsBonusLevelIndex(int amount)
        {  
            GameDataInHandler.BotsBonusLevel += amount;
        }
    
    /// <summary>
    /// Sets PlanetMineralsMax outright.
    /// </summary>
    public void SetPlanetLevel(double amount)
        {  
            GameDataInHandler.PlanetMineralsMax = amount;
        }
    /// <summary>
    /// Multiplies PlanetMineralsMax by the argument rather than adding to it. Example: a value of
    /// 1000 with an amount of 1.5 becomes 1500.
    /// </summary>
    public void IncreasePlanetLevel(double amount)
        {  
            GameDataInHandler.PlanetMineralsMax *= amount;
        }
    
    public void SetPlanetLevelMultiplier(double amount)
        {  
            GameDataInHandler.PlanetMineralsMaxMultiplier = amount;
        }
    

    /// <summary>
    /// PlanetManager gates InstantCash: while it is false, InstantCash returns 0.
    /// </summary>
    public void PlanetManagerChange(bool value)
        {   
            GameDataInHandler.PlanetManager = value;
        }
    
    public void SetCurrentPlanetMinerals(double amount)
        {  
            GameDataInHandler.MineralsLeftInPlanet = amount;
        }
    
    /// <summary>
    /// No floor is applied, so the minerals left can drop below zero.
    /// </summary>
    public void RemoveMineralsFromPlanet(double amount)
        {  
            GameDataInHandler.MineralsLeftInPlanet -= amount;
        }

    public void SetBotsAnimationSpeedMultiplier(float amount)
        {  
            GameDataInHandler.BotsAnimationSpeedMultiplier = amount;
        }
    
    public void AddBotsAnimationSpeedMUltiplier(float amount)
        {  
            GameDataInHandler.BotsAnimationSpeedMultiplier += amount;
        }
    
    public void SetPlanetManagerPrice(double amount)
        {  
            GameDataInHandler.PlanetManagerCost = amount;
        }

    /// <summary>
    /// Price per mineral unit, applied as a factor in InstantCash.
    /// </summary>
    public void SetPlanetMineralsPrice(float amount)
        {  
            GameDataInHandler.PlanetMineralsPrice = amount;
        }
    public void AddPlanetMineralsPrice(float amount)
        {  
            GameDataInHandler.PlanetMineralsPrice += amount;
        }

    /// <summary>
    /// Its last element caps the multi-level bot pricing loops; the array must be non-empty.
    /// </summary>
    public void SetPlanetBonusArray(int[] array)
        { 
        GameDataInHandler.BonusGiverPlanet = array;

        }
#endregion

#region Other
    /// <summary>
    /// True when the amount is at most the current balance, so an exact match can be bought.
    /// </summary>
    public bool CanBuy(double amount)
    {
        if (amount <= GameDataInHandler.CurrentBalanceOfMoney)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

#endregion
    
}
