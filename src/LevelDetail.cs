using UnityEngine;

/// <summary>
/// ONE LEVEL AS THE INSPECTOR SETS IT
/// </summary>
[System.Serializable]
public class LevelDetail
{
    public enum DirectionMove
    {
        None,
        BotToTop,
        TopToBot,
        BotTopToMid,
        MidToBotTop,
        RightToBot_LeftToTop,
        RightToTop_LeftToBot,
        LeftToRight,
        RightToLeft,
        LeftRightToMid,
        MidToLeftRight,
        TopToRight_BotToLeft,
        TopToLeft_BotToRight,
        Mid_To_LeftRightBotTop,
        LeftRightBotTop_To_Mid
    }

    public int level;
    public int row;
    public int col;
    public int unlockItem;
    /// <summary>
    /// Time of the level, in minutes.
    /// </summary>
    public float maxTime;
    public DirectionMove directionType;

    [HideInInspector]
    public int[][] map;
    /// <summary>
    /// Area of the board, in cells of 100 units.
    /// </summary>
    public int FIX_COL = 6;
    public int FIX_ROW = 8;
    /// <summary>
    /// A quarter of it is added to the time at each match.
    /// </summary>
    public float bonnusTimes = 4;
}
