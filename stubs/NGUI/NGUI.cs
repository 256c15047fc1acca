// Stand-in for NGUI's widgets, tweener and NGUITools, written for running the game's code without Unity.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    [SerializeField]
    private Color mColor = Color.white;
    [SerializeField]
    private int mWidth = 100;
    [SerializeField]
    private int mHeight = 100;

    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }

    public float alpha
    {
        get { return mColor.a; }
        set { mColor.a = value; }
    }

    public int width
    {
        get { return mWidth; }
        set { mWidth = value; }
    }

    public int height
    {
        get { return mHeight; }
        set { mHeight = value; }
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
    [SerializeField]
    private string mSpriteName = "";
    [SerializeField]
    private float mFillAmount = 1f;

    public string spriteName
    {
        get { return mSpriteName; }
        set { mSpriteName = value; }
    }

    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = Mathf.Clamp01(value); }
    }
}

public class UITweener : MonoBehaviour
{
    public bool forward = true;

    public void PlayForward()
    {
        forward = true;
        enabled = true;
    }

    public void PlayReverse()
    {
        forward = false;
        enabled = true;
    }
}

public static class NGUITools
{
    private static Vector2 size = new Vector2(1280f, 720f);

    public static Vector2 screenSize
    {
        get { return size; }
        set { size = value; }
    }
}
