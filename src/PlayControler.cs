/*
 * Runs one step of a scripted intro based on the shared Date.playProgress counter. Depending on
 * the step, it blocks input through this object's collider, highlights the first stage under a
 * mask, or shows the Play button and a portrait. The checks run in order, and no step moves the
 * counter onto a value checked later, so each Start performs at most one step.
 */
using System;
using UnityEngine;

public class PlayControler : MonoBehaviour
{
    private GameObject curPlay;
    private GameObject stages;
    private GameObject Dlg;
    public GameObject head_jiaoshimeizi;
    public GameObject head_zhaoyun;
    public GameObject head_sunquan;
    public GameObject head_liubei;
    public GameObject head_caocao;
    public GameObject head_zhugeliang;
    public GameObject head_shanzeitoumu;
    public GameObject head_duanfuhuwei;
    private GameObject m_CharacterDate;
    public GameObject show_stage;
    public GameObject Play;
    private float time;
    void Start()
    {
        if (Date.SkipPlay)
        {
            // Skipping jumps the counter to 99, past every value checked below.
            Date.playProgress = 99;
            SetEnableControl(false);
        }
        if (Date.playProgress == 0)
        {
            time = Time.time;
            SetEnableControl(false);
        }
        if (Date.playProgress == 5)
        {
            time = Time.time;
            SetEnableControl(false);
        }
        if (Date.playProgress == 15)
        {
            GameObject num = show_stage.transform.FindChild("stage1_1").gameObject;
            num.GetComponent<TweenScale>().enabled = true;
            EnableOutLook(num, num.transform.localPosition);
            Date.playProgress++;
        }
        if (Date.playProgress == 17)
        {
            Play.SetActive(true);
            head_shanzeitoumu.SetActive(true);
            Date.playProgress++;
        }
        if (Date.playProgress == 50)
        {
            SetEnableControl(true);
            Play.SetActive(true);
            Date.playProgress++;
        }
    }
    void Update()
    {
    }
    public void SetEnableControl(bool enable)
    {
        this.GetComponent<BoxCollider>().enabled = enable;
    }
    private void EnableOutLook(GameObject obj, Vector3 pos)
    {
        obj.GetComponent<TweenScale>().enabled = true;
        // The mask is named so that DisableOutLook can find it again under Panel_Mask and destroy
        // it within the same frame.
        GameObject mask = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Mask"));
        mask.transform.parent = GameObject.Find("Panel_Mask").transform;
        mask.transform.localScale = new Vector3(1f, 1f, 1f);
        mask.transform.localPosition = pos;
        mask.name = "mask";
    }
    private void DisableOutLook()
    {
        UnityEngine.Object.DestroyImmediate(GameObject.Find("Panel_Mask").transform.FindChild("mask").gameObject);
    }
}
