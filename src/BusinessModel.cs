/*
 * Holds one factory row's settings and running state as public properties; it is marked
 * [Serializable], as a type inside GameDataModel's Businesses list must be for the binary form of
 * an old save.
 */
using System;

/// <summary>
/// One factory row. PersistData.ParseBusinesses fills it from the balance sheet by property name.
/// </summary>
[Serializable]
public class BusinessModel
{
    public int Id { get; set; }
    public string Name { get; set; }
    public double BaseCost { get; set; }
    public float CostMultiplier { get; set; }
    public int BusinessCount { get; set; }
    public double BaseProfit { get; set; }
    public double ProfitMultiplier { get; set; }
    public int TotalBundles { get; set; }
    public float TimerInSeconds { get; set; }
    public float TimerCurrent { get; set; }
    public float AssemblingTimeMinus { get; set; }
    public float ConveyerSpeed { get; set; }
    public double BotsProduced { get; set; }
    public int BonusGivingLevelBots { get; set; }
    public bool ManagerUnlocked { get; set; }
}
