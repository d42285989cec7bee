/*
 * Unity tag strings kept in one place so every script spells them the same.
 */
using UnityEngine;

public static class Tags {
    public static readonly string canvasRoot = "CanvasRoot";
    public static readonly string stockSlot = "StockSlot";
    public static readonly string gameField = "GameField";
    public static readonly string blockDragRoot = "BlockDragRoot";
}
