using UnityEngine;

/// <summary>
/// 技能取消按钮
/// </summary>
public class SkillDialogCancel : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}

	// Update is called once per frame
	void Update () {
	
	}

    void OnClick()
    {

        // Removes the selection effect under the "Skill" panel, if there is one, and then hides
        // the dialog.
        GameObject tmp_SkillPanel = GameObject.Find("Skill");
        Transform _child = tmp_SkillPanel.transform.FindChild("fx_chose");
        if (_child != null)
        {
            DestroyImmediate(_child.gameObject);
        }
        this.transform.parent.gameObject.SetActive( false );
    }
}
