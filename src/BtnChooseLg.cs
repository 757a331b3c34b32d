/*
 * Shows a choice in the formation scene. When the chosen character's name matches Formation slot
 * 0, its model replaces the one under ObjHero/Animation and a revive effect is added in front of
 * it. Any other character is put into the first empty child slot of MagicTable, as an ObjMagician
 * whose sprite is named after the character, with a choose effect beside it. Start caches both
 * scene anchors once, so ObjHero (with an "Animation" child) and MagicTable must exist when Start
 * runs.
 */
using UnityEngine;

public class BtnChooseLg : MonoBehaviour {
    GameObject Hero;
    GameObject Magician;
    InstCharacter attribute;
	// Use this for initialization
	void Start () {
        Hero = GameObject.Find( "ObjHero" ).transform.FindChild( "Animation" ).gameObject;
        Magician = GameObject.Find( "MagicTable" );
	}
	
	// Update is called once per frame
	void Update () {
	    
	}

    void OnClick()
    {
        // 英雄
        if ( Mansion.Main.Formation[0].Equals(attribute.bsc.name) )
        {
            // DestroyImmediate removes the old model at once, not at the end of the frame, so only
            // the new model sits under the anchor when it is added.
            if ( Hero.transform.childCount != 0 ) DestroyImmediate( Hero.transform.GetChild( 0 ).gameObject );
            // The model prefab path is "Fx/" plus the character's name, so each character needs a
            // matching resource.
            GameObject child = (GameObject)Instantiate( Resources.Load("Fx/"+attribute.bsc.name) );
            child.transform.parent = Hero.transform;
            child.transform.localScale = new Vector3( 1, 1, 1 );
            child.transform.localPosition = new Vector3( 0, 0, 0 );
            child.GetComponentInChildren<Animation>().Play( "idel" );


            GameObject _child = (GameObject)Instantiate( Resources.Load( "Fx/fx_relive" ) );
            _child.transform.parent = Hero.transform;
            _child.transform.localScale = new Vector3( 1, 1, 1 );
            // The effect sits at the model's origin but moved -1 on z, so it is placed apart from
            // the model along depth.
            _child.transform.localPosition = new Vector3( 0, 0, -1);
        }
        // 英雄2个旁助手
        else
        {
            // count indexes the child slots of MagicTable in hierarchy order.
            int count = 0;
            // Walks the slots and fills the first empty one; if no slot is empty, nothing is
            // placed.
            while ( count < Magician.transform.childCount )
            {
                // 找到空的物体Magician_n
                if ( Magician.transform.GetChild( count ).childCount == 0 )
                {
                    GameObject child = (GameObject)Instantiate( Resources.Load( "ObjMagician" ) );
                    // Parenting the new object to the slot makes that slot's childCount non-zero,
                    // so the next click moves on to the next slot.
                    child.transform.parent = Magician.transform.GetChild( count );
                    child.transform.localScale = new Vector3( 1, 1, 1 );
                    child.transform.localPosition = new Vector3( 0, 0, 0 );
                    child.transform.FindChild( "Sprite" ).GetComponent<UISprite>().spriteName = attribute.bsc.name;

                    GameObject _child = (GameObject)Instantiate( Resources.Load( "Fx/fx_chose" ) );
                    _child.transform.parent = Magician.transform.GetChild( count );
                    _child.transform.localScale = new Vector3( 1, 1, 1 );
                    _child.transform.localPosition = new Vector3( 0, 0, -1 );
                    _child.GetComponentInChildren<SelfDestory>().enabled = true;


                    // The break limits each click to one slot; once every slot has a child, later
                    // clicks place nothing.
                    break;
                }
                count++;
            }
        }
    }
}
