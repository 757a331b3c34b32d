using UnityEngine;

public class zhuanpan_jiangping : MonoBehaviour {

	// Use this for initialization
    public UISprite Pic;
    public UILabel Name;

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
    /// <summary>
    /// Parameter names are swapped relative to use: the first sets the label text, the second the
    /// sprite name.
    /// </summary>
    public void Create(string strName ,string StrType )
    {
        if (Name != null)
        {
            Name.text = strName;
        }
        if (Pic != null)
        {
			Pic.spriteName = StrType;
            Pic.MakePixelPerfect();
        }
    }
}
