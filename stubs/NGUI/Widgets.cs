// Stand-in for the NGUI widget kit: the widgets (labels, sprites, textures), the atlas that names
// the sprites, the panel and the root. Nothing is drawn; each widget keeps what is set on it, and
// a label prints its new text on standard output as "NAME: text".
using System.Collections.Generic;
using UnityEngine;

/// <summary>The base of every widget: a colour (with its alpha) and the panel that holds it.</summary>
public class UIWidget : MonoBehaviour
{
    protected Color mColor = Color.white;

    /// <summary>Set when something that changes the look of the widget is set.</summary>
    protected bool mChanged = true;

    /// <summary>The panel found in the parents, looked up on the widget's first update.</summary>
    protected UIPanel mPanel;

    public Color color
    {
        get { return mColor; }
        set
        {
            if (mColor != value)
            {
                mColor = value;
                mChanged = true;
            }
        }
    }

    public float alpha
    {
        get { return mColor.a; }
        set
        {
            Color c = mColor;
            c.a = value;
            color = c;
        }
    }

    protected void Update()
    {
        if (mPanel == null)
        {
            mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
        }
    }
}

public class UILabel : UIWidget
{
    string mText = "";

    public string text
    {
        get { return mText; }
        set
        {
            string v = value ?? "";
            if (mText != v)
            {
                mText = v;
                mChanged = true;
                System.Console.WriteLine(name + ": " + v);
            }
        }
    }
}

public class UISprite : UIWidget
{
    public enum Type
    {
        Simple,
        Sliced,
        Tiled,
        Filled
    }

    UIAtlas mAtlas;
    string mSpriteName = "";
    Type mType = Type.Simple;

    /// <summary>The atlas rectangle of the current sprite.</summary>
    protected Rect mOuterUV = new Rect(0f, 0f, 1f, 1f);

    public virtual Type type
    {
        get { return mType; }
        set { mType = value; }
    }

    public UIAtlas atlas
    {
        get { return mAtlas; }
        set
        {
            if (mAtlas != value)
            {
                mAtlas = value;
                mChanged = true;
                UpdateUV();
            }
        }
    }

    public string spriteName
    {
        get { return mSpriteName; }
        set
        {
            string v = value ?? "";
            if (mSpriteName != v)
            {
                mSpriteName = v;
                mChanged = true;
                UpdateUV();
            }
        }
    }

    /// <summary>Sizes the sprite to its pixels in the atlas: the scale becomes the sprite's size.</summary>
    public void MakePixelPerfect()
    {
        UIAtlas.Sprite sp = mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null;
        if (sp != null && sp.outer.width > 0f && sp.outer.height > 0f)
        {
            transform.localScale = new Vector3(Mathf.RoundToInt(sp.outer.width), Mathf.RoundToInt(sp.outer.height), 1f);
        }
    }

    /// <summary>Fills the geometry of the sprite; nothing is drawn here, so the base adds nothing.</summary>
    public virtual void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
    {
    }

    void UpdateUV()
    {
        UIAtlas.Sprite sp = mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null;
        if (sp != null)
        {
            mOuterUV = sp.outer;
        }
    }
}

public class UISlicedSprite : UISprite
{
    public override Type type
    {
        get { return Type.Sliced; }
    }
}

public class UITexture : UIWidget
{
}

/// <summary>A placeholder atlas: a list of named sprites.</summary>
public class UIAtlas : MonoBehaviour
{
    public class Sprite
    {
        public string name = "Unity Bug";
        public Rect outer = new Rect(0f, 0f, 1f, 1f);
    }

    public List<Sprite> spriteList = new List<Sprite>();

    public bool premultipliedAlpha;

    /// <summary>The sprite of that name, or null.</summary>
    public Sprite GetSprite(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }
        foreach (Sprite s in spriteList)
        {
            if (s.name == name)
            {
                return s;
            }
        }
        return null;
    }
}

public class UIPanel : MonoBehaviour
{
    public float alpha = 1f;
}

public class UIRoot : MonoBehaviour
{
}

/// <summary>A sprite animation: its frames are art, which is not here, so a play ends on the frame
/// after it starts; Reset plays it again.</summary>
public class UISpriteAnimation : MonoBehaviour
{
    bool mActive = true;

    public bool isPlaying
    {
        get { return mActive; }
    }

    void Update()
    {
        mActive = false;
    }

    /// <summary>Starts again from the first frame.</summary>
    public void Reset()
    {
        mActive = true;
    }
}
