/*
 * Gathers every saved number, flag, timestamp and list of the game in one object, grouped by area:
 * settings and flags, timestamps, money, prestige, factories and managers, cargo, planet, bots,
 * boosters and chips, and deliveries. It has no logic; every member is an auto-property with a
 * public getter and setter, so code that fills it by name can reach each one.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The whole saved game. PersistData fills a new one from the balance sheet by property name and
/// saves it as JSON; an old save file holds it in binary form.
/// </summary>
[Serializable]
public class GameDataModel
{
    public string WorldName { get; set; }
    public string CurrencyName { get; set; }
    public string Language { get; set; }
    /// <summary>
    /// GameSettings, Businesses, Managers, Chips and the four single chips are other model types
    /// nested in the save; each stays null until something sets it.
    /// </summary>
    public GameSettingModel GameSettings { get; set; }
    public bool NotificationsEnabled { get; set; }
    public bool TutorialWatched { get; set; }
    public bool Rated { get; set; }
    public int RateUsLevel { get; set; }

    /// <summary>
    /// These four stamps are DateTime values rather than strings; a new object holds DateTime's
    /// default value in each until it is set.
    /// </summary>
    public DateTime TimeStamp { get; set; }
    public DateTime TimeStampGift { get; set; }
    public DateTime TimeStampDailyDelivery { get; set; }
    public DateTime TimeStampPremiumDelivery { get; set; }

    /// <summary>
    /// Balances, prices and amounts that can grow large are doubles, while levels, indexes and day
    /// counts are ints.
    /// </summary>
    public double CurrentBalanceOfMoney { get; set; }
    public double SuperCashBalance { get; set; }
    public double PlayerWorth { get; set; }

    public double PrestigeCost { get; set; }
    public double PrestigeCostMultiplier { get; set; }
    public double PrestigePointMultiplier { get; set; }
    public double PrestigeLevel { get; set; }
    public double PrestigePoints { get; set; }
    public bool PrestigeShown { get; set; }

    /// <summary>
    /// Businesses holds one BusinessModel for each factory row, and PersistData makes one row
    /// object from the scene's BusinessPrefab for each factory.
    /// </summary>
    public List<BusinessModel> Businesses { get; set; }
    public List<ManagerModel> Managers { get; set; }

    public bool CargoManager { get; set; }
    public double CargoManagerPrice { get; set; }
    public int CargoLevel { get; set; }
    public double CargoInitialPrice { get; set; }
    public float CargoCostMultiplier { get; set; }
    public float CargoSpeed { get; set; }
    public float CargoSpeedMultiplier { get; set; }
    public float CargoLoadSpeed { get; set; }
    public float CargoLoadSpeedMultiplier { get; set; }
    public double CargoTransferAmount { get; set; }
    public float CargoTransferAmountMultiplier { get; set; }
    /// <summary>
    /// BonusGiverCargo and BonusGiverPlanet are int arrays; like the lists, they are null on a new
    /// object until filled.
    /// </summary>
    public int[] BonusGiverCargo { get; set; }
    public int BonusGivingLevelIndexCargo { get; set; }

    public int PlanetNr { get; set; }
    public int MaxPlanetReached { get; set; }
    public int CurrentPlanetPictureId { get; set; }
    public bool PlanetManager { get; set; }
    public double PlanetManagerCost { get; set; }
    public double PlanetMineralsMax { get; set; }
    public double PlanetMineralsMaxMultiplier { get; set; }
    public float PlanetMineralsPrice { get; set; }
    public double MineralsLeftInPlanet { get; set; }
    public int SkipPlanets { get; set; }

    public double BotsInPlanet { get; set; }
    public int ActiveBots { get; set; }
    public double MineBotsVisibleRatio { get; set; }
    public int BotsLevel { get; set; }
    public int BotsBonusLevel { get; set; }
    public int[] BonusGiverPlanet { get; set; }
    public double BotsInitialPrice { get; set; }
    public float BotsCostMultiplier { get; set; }
    public float BotsMiningTime { get; set; }
    public float BotsDiggingSpeedMultiplier { get; set; }
    public float BotsLoadCap { get; set; }
    public float BotsLoadCapMultiplier { get; set; }
    public double BotsMovingSpeed { get; set; }
    public float BotsAnimationSpeedMultiplier { get; set; }

    public float DoubleCargoSpeed { get; set; }
    public float DoubleCargoSpeedTimer { get; set; }
    public double DoubleFabrics { get; set; }
    public float DoubleFabricsTimer { get; set; }
    public double DoubleMineralsPrice { get; set; }
    public float DoubleMineralsPriceTimer { get; set; }
    public double IncomeX2Booster { get; set; }
    public double OfflineX2Booster { get; set; }
    public int TotalBoost { get; set; }
    public List<ChipsModel> Chips { get; set; }
    /// <summary>
    /// These four chip properties start with a lowercase x; filling goes by property name, so their
    /// names must stay as written.
    /// </summary>
    public ChipsModel x2Chip { get; set; }
    public ChipsModel x4Chip { get; set; }
    public ChipsModel x10Chip { get; set; }
    public ChipsModel x50Chip { get; set; }

    public int RewardNr { get; set; }
    public int DaysLeftDailyDelivery { get; set; }
    public double DailyDeliveryCash { get; set; }
    public int DaysLeftPremiumDelivery { get; set; }
    public double PremiumDeliveryCash { get; set; }
}
