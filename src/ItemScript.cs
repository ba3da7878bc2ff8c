using UnityEngine;
using System.Collections;

/// <summary>
/// ONE TILE OF THE BOARD: ITS MAP CELL, ITS LOOKS AND ITS CLICK
/// </summary>
public class ItemScript : MonoBehaviour
{
    public float timeEffect = 0.3f;
    public float timeBlink = 2;

    [HideInInspector]
    public bool isSelected;
    [HideInInspector]
    public bool isBlinking;

    Vector2 pos;

    public void SetPos(Vector2 p)
    {
        pos = p;
    }

    public Vector2 GetPos()
    {
        return pos;
    }

    /// <summary>
    /// GROWS THE TILE TO ITS SIZE WHEN IT IS DRAWN
    /// </summary>
    public void ShowEffects()
    {
        StartCoroutine(Appear());
    }

    IEnumerator Appear()
    {
        UISprite sprite = GetComponent<UISprite>();
        int width = sprite.width;
        int height = sprite.height;
        for (float time = 0; time < timeEffect; time += Time.deltaTime)
        {
            sprite.width = (int)(width * time / timeEffect);
            sprite.height = (int)(height * time / timeEffect);
            yield return null;
        }
        sprite.width = width;
        sprite.height = height;
    }

    public void ToggleSelected(bool isOn)
    {
        isSelected = isOn;
    }

    public void DestroyMe()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// THE HINT: BLINKS FOR A WHILE
    /// </summary>
    public void StartBlink()
    {
        StartCoroutine(Blink());
    }

    IEnumerator Blink()
    {
        isBlinking = true;
        yield return new WaitForSeconds(timeBlink);
        isBlinking = false;
    }

    /// <summary>
    /// CLICKED: SELECT AND HAND ON TO THE PLAY SCREEN
    /// </summary>
    void OnClick()
    {
        ToggleSelected(true);
        GamePlayOnet.instance.SelectOneItem(gameObject);
    }
}
