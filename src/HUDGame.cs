using UnityEngine;

/// <summary>
/// THE HUD WHILE PLAYING, AND THE COUNTS IT SHOWS
/// </summary>
[System.Serializable]
public class HUDGame
{
    public GameObject hudWindow;
    public UISlider timeLine;
    public int score;
    public int search;
    public int swap;
    public int mode;
    public TextEffect scoreText;
    public TextEffect lblNameItem;
    public UILabel lblMode;
    public UILabel txtlevel;
    public UILabel txtswap;
    public UILabel txtsearch;
    public UILabel txtscore;
}
