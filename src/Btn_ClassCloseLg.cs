using UnityEngine;

/// <summary>
/// 关闭对话框按钮
/// </summary>
public class Btn_ClassCloseLg : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnClick()
    {
        // Destroys the grandparent, which is the whole dialog.
        DestroyImmediate( this.transform.parent.parent.gameObject );    
    }
}
