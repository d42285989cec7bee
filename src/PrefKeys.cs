/*
 * PlayerPrefs key names shared by the scripts, so each saved value is read and written under one
 * spelling.
 */
using UnityEngine;

public static class PrefKeys {
    public static readonly string bestScore = "bestScore";
    public static readonly string firstLaunch = "isFirst";
    public static readonly string hasSeenIntroduction = "hasSeenIntroduction";
    public static readonly string playCount = "playCount";
    public static readonly string numDiamond = "numDiamond";
    public static readonly string buildingOpen = "buildingOpen";
    public static readonly string usingBuilding = "usingBuilding";
    public static readonly string gameStateData = "gameStateData";
    public static readonly string cityHistory = "cityHistory";
    /// <summary>
    /// Holds the next tip index so the tips rotation carries on across launches.
    /// </summary>
    public static readonly string tipsCounter = "tipsCounter";
    public static readonly string purchaseProduct0 = "purchaseProduct0";
}
