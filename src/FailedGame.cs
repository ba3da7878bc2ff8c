using UnityEngine;

/// <summary>
/// THE WINDOW OF A FAILED LEVEL
/// </summary>
[System.Serializable]
public class FailedGame
{
    public GameObject failedWindow;
    public UILabel txtTitle;
    public UILabel txtScore;
    public UILabel txtDescription;
}
