using UnityEngine;

public class btnquit : MonoBehaviour
{
    public GameObject MsgBox;
    /// <summary>
    /// 0 destroys the message box at once, 1 only hides it, and any other value does nothing on
    /// click.
    /// </summary>
    public int destroyOrhide = 0;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    void OnClick()
    {
        if (destroyOrhide == 0)
            quit();

        else if (destroyOrhide == 1)
            hide();
    }
    public void quit()
    {
        DestroyImmediate(MsgBox);
    }
    public void hide()
    {
        MsgBox.SetActive(false);
    }
}
