using UnityEngine;

/// <summary>
/// SHOWS A TEXT ON ITS LABEL FOR A SHORT TIME
/// </summary>
public class TextEffect : MonoBehaviour
{
    public float timeShow = 1;

    float timeHide;

    public void ShowEffect(string text, Vector3 localPosition)
    {
        GetComponent<UILabel>().text = text;
        transform.localPosition = localPosition;
        timeHide = Time.time + timeShow;
    }

    void Update()
    {
        if (Time.time >= timeHide) GetComponent<UILabel>().text = "";
    }
}
