using UnityEngine;

/// <summary>
/// THE SOURCES AND CLIPS OF THE PLAY SCREEN
/// </summary>
[System.Serializable]
public class SoundGame
{
    public AudioSource levelSound;
    public AudioSource actionSound;
    public AudioClip clipLevelLoaded;
    public AudioClip clipSelection;
    public AudioClip clipWrong;
    public AudioClip clipCorrect;
    public AudioClip clipLevelSwap;
}
