using UnityEngine;

/// <summary>
/// 设置界面子列表的显示
/// </summary>
public class ShowList : MonoBehaviour {
    /// <summary>
    /// 子列表
    /// </summary>
    public GameObject SubList;                       //子列表
    /// <summary>
    /// 子列表的名字，如果有该字符窜，则从父级查找通过名字查找子列表
    /// </summary>
    public string Sublist_String;                    //子列表的名字
    /// <summary>
    /// 是否禁用自身
    /// </summary>
    public bool disableSelfOnClick;                  //是否禁用自身

    // Use this for initialization
    void Start() {
    }

    // Update is called once per frame
    void Update() {
    }

    void OnClick() {
        Show();
    }

    /// <summary>
    /// 显示子列表
    /// </summary>
    public void Show() {
        // A directly assigned SubList takes priority over looking it up by name.
        if (SubList != null) {
            // Toggles by hierarchy state, so a list hidden only by its parent gets switched off.
            SubList.SetActive(!SubList.activeInHierarchy);
        } else if (Sublist_String != null && !Sublist_String.Equals(string.Empty)) {
            GameObject _obj;
            // A missing child leaves _obj null, so the null check skips the toggle. The lookup needs
            // "Panel1" in the scene.
            Transform _child = GameObject.Find("Panel1").transform.FindChild(Sublist_String);
            _obj = _child != null ? _child.gameObject : null;
            if (_obj != null) {
                _obj.SetActive(!_obj.activeSelf);
            }
        }
        if (disableSelfOnClick) {
            // Runs after the toggle, so the list still changes even when this button hides itself.
            gameObject.SetActive(false);
        }
    }
} // End of class
