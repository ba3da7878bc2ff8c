// Stand-in for NGUI's UISprite, UILabel and UISlider (a Unity UI asset that no registry serves), with the
// members this project calls. There is no atlas and no drawing: size calls keep the numbers and no more.
using UnityEngine;

public class UISprite : MonoBehaviour
{
    public string spriteName;
    public int width;
    public int height;

    public void MakePixelPerfect()
    {
    }

    public void CalculateBounds()
    {
    }
}

public class UILabel : MonoBehaviour
{
    public string text = "";
}

public class UISlider : MonoBehaviour
{
    public float value;
}
