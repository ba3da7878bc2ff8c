using UnityEngine;

/// <summary>
/// THE WINDOW OF A COMPLETED LEVEL
/// </summary>
[System.Serializable]
public class CompletedGame
{
    public GameObject completedWindow;
    public GameObject btnNext;
    public UILabel txtTitle;
    public UILabel txtScore;
    public UILabel txtDescription;
}
