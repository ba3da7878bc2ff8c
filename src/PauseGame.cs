using UnityEngine;

/// <summary>
/// THE WINDOW OF A PAUSED LEVEL
/// </summary>
[System.Serializable]
public class PauseGame
{
    public GameObject pausedWindow;
    public UILabel txtlevel;
    public UILabel txtScore;
}
