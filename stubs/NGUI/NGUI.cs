// Stand-in for NGUI's widgets, tweener and NGUITools, written for running the game's code without Unity.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    [SerializeField]
    private int mWidth = 100;
    [SerializeField]
    private int mHeight = 100;

    public Color color
    {
        set { }
    }

    public float alpha
    {
        set { }
    }

    public int width
    {
        get { return mWidth; }
        set { mWidth = value; }
    }

    public int height
    {
        get { return mHeight; }
    }
}

public class UILabel : UIWidget
{
    [SerializeField]
    private string mText = "";

    public string text
    {
        get { return mText; }
        set { mText = value ?? ""; }
    }
}

public class UISprite : UIWidget
{
    public string spriteName
    {
        set { }
    }

    public float fillAmount
    {
        set { }
    }
}

public class UITweener : MonoBehaviour
{
    public void PlayForward()
    {
        enabled = true;
    }

    public void PlayReverse()
    {
        enabled = true;
    }
}

public static class NGUITools
{
    /// <summary>
    /// The screen size is fixed at 1280 by 720, while NGUI reports the real screen.
    /// </summary>
    private static Vector2 size = new Vector2(1280f, 720f);

    public static Vector2 screenSize
    {
        get { return size; }
    }
}
