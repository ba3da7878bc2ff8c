using UnityEngine;

/// <summary>
/// THE WINDOW OF GAME OVER
/// </summary>
[System.Serializable]
public class GameOver
{
    public GameObject gameOverWindow;
    public UILabel txtlevel;
    public UILabel txtScore;
}
