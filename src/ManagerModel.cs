using System;

/// <summary>
/// A factory's manager. Cost is its price, read from the balance sheet.
/// </summary>
[Serializable]
public class ManagerModel
{
    public int BusinessId { get; set; }
    public int ManagerId { get; set; }
    public double Cost { get; set; }
}
