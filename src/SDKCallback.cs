using UnityEngine;

[AddComponentMenu("MM/SDKCallback")]
public class SDKCallback : MonoBehaviour
{
    public static SDKCallback inst = null;

    /// <summary>
    /// Static login fields are shared by all instances; inst points at whichever component woke
    /// last and is cleared when it is destroyed.
    /// </summary>
    public string BtnLogin;
    static public string memberId;
    static public string token;

    void Awake()
    {
        inst = this;
    }

    void OnDestroy()
    {
        inst = null;
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
}
