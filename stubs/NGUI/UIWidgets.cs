// Stand-in for NGUI 3.x widgets (UIWidget, UISprite, UITexture, UILabel, UIPanel, UIAtlas): they hold their values.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    [SerializeField]
    protected Color mColor = Color.white;
    [SerializeField]
    protected int mWidth = 100;
    [SerializeField]
    protected int mHeight = 100;

    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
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

    // Size in the widget's own (local) units.
    public Vector2 localSize
    {
        get { return new Vector2(mWidth, mHeight); }
    }

    // The widget is centred on its transform, so its centre in world space is the transform's position.
    public Vector3 worldCenter
    {
        get { return transform.position; }
    }

    // Snaps the local position to whole pixels; sprites also take their native size.
    public virtual void MakePixelPerfect()
    {
        Vector3 position = transform.localPosition;
        transform.localPosition = new Vector3(Mathf.Round(position.x), Mathf.Round(position.y),
            Mathf.Round(position.z));
    }
}

[System.Serializable]
public class UISpriteData
{
    public string name = "Sprite";
    public int width;
    public int height;

    public UISpriteData()
    {
    }

    public UISpriteData(string name, int width, int height)
    {
        this.name = name;
        this.width = width;
        this.height = height;
    }
}

// An atlas: the sprites it holds, by name, with their pixel sizes.
public class UIAtlas : MonoBehaviour
{
    [SerializeField]
    private List<UISpriteData> mSprites = new List<UISpriteData>();

    public List<UISpriteData> spriteList
    {
        get { return mSprites; }
        set { mSprites = value ?? new List<UISpriteData>(); }
    }

    public UISpriteData GetSprite(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }
        foreach (UISpriteData sprite in mSprites)
        {
            if (sprite != null && sprite.name == name)
            {
                return sprite;
            }
        }
        return null;
    }
}

public class UISprite : UIWidget
{
    [SerializeField]
    private UIAtlas mAtlas;
    [SerializeField]
    private string mSpriteName;

    public UIAtlas atlas
    {
        get { return mAtlas; }
        set { mAtlas = value; }
    }

    public string spriteName
    {
        get { return mSpriteName; }
        set { mSpriteName = value; }
    }

    public UISpriteData GetAtlasSprite()
    {
        return mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null;
    }

    // Takes the sprite's size in its atlas (unchanged when the sprite is not there).
    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        UISpriteData sprite = GetAtlasSprite();
        if (sprite != null)
        {
            width = sprite.width;
            height = sprite.height;
        }
    }
}

public class UITexture : UIWidget
{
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

public class UIPanel : MonoBehaviour
{
}
