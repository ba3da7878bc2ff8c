using UnityEngine;
using System.Collections;

/// <summary>
/// THE LOADING WINDOW: STARTS EVERY LEVEL AFTER A SHORT LOADING TIME
/// </summary>
public class LoadingGame : MonoBehaviour
{
    public float timeLoading = 1;

    void CallRestartStart()
    {
        StartCoroutine(Loading());
    }

    IEnumerator Loading()
    {
        yield return new WaitForSeconds(timeLoading);
        gameObject.SetActive(false);
        GamePlayOnet.instance.CreateNewLevel();
    }
}
