/*
 * Places four blocking panels around an open rectangle centred on this object and can show a
 * caption beside it. Create does all the layout in one call and can be called again with a new
 * hole size. Each panel's texture scale and collider extents come from the same sizes, so what is
 * drawn and what is blocked match.
 */
using UnityEngine;

public class OverlapMask : MonoBehaviour
{
    static Vector2 FixeSize = new Vector2(4000f, 4000f);

    public Vector2 HoleSize;
    public string Brief = string.Empty;
    public UILabel UILbBrief;

    public GameObject PartL;
    public GameObject PartR;
    public GameObject PartT;
    public GameObject PartB;

    public void Create(Vector2 sz, string text)
    {
        HoleSize = sz;
        Brief = text;
        if (UILbBrief != null)
        {
            // An empty caption hides the label object rather than showing blank text.
            if (text != string.Empty)
            {
                UILbBrief.text = text;
            }
            else
            {
                UILbBrief.gameObject.SetActive(false);
            }
        }

        // Side panels are full FixeSize squares, shifted by half their width plus half the hole,
        // so their inner edges meet the hole. Example: a hole 200 wide puts the left centre at
        // -2100, spanning -4100 to -100.
        PartL.gameObject.transform.localPosition = new Vector3(-(FixeSize.x + HoleSize.x) / 2.0f, 0.0f, 0.0f);
        PartL.GetComponentInChildren<BoxCollider>().extents = FixeSize / 2;
        PartL.GetComponentInChildren<UITexture>().gameObject.transform.localScale = FixeSize;

        PartR.gameObject.transform.localPosition = new Vector3((FixeSize.x + HoleSize.x) / 2.0f, 0.0f, 0.0f);
        PartR.GetComponentInChildren<BoxCollider>().extents = FixeSize / 2;
        PartR.GetComponentInChildren<UITexture>().gameObject.transform.localScale = FixeSize;

        // Top and bottom panels are only as wide as the hole, so they fill the column above and
        // below it between the side panels. Their collider extents are half their texture scale.
        PartT.gameObject.transform.localPosition = new Vector3(0.0f, (FixeSize.y + HoleSize.y) / 2.0f, 0.0f);
        PartT.GetComponentInChildren<BoxCollider>().extents = new Vector3(HoleSize.x / 2, FixeSize.y / 2, 1);
        PartT.GetComponentInChildren<UITexture>().gameObject.transform.localScale = new Vector3(HoleSize.x, FixeSize.y, 1);

        PartB.gameObject.transform.localPosition = new Vector3(0.0f, -(FixeSize.y + HoleSize.y) / 2.0f, 0.0f);
        PartB.GetComponentInChildren<BoxCollider>().extents = new Vector3(HoleSize.x / 2, FixeSize.y / 2, 1);
        PartB.GetComponentInChildren<UITexture>().gameObject.transform.localScale = new Vector3(HoleSize.x, FixeSize.y, 1);
    }

    void Update()
    {
    }
}
