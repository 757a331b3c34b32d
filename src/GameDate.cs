/*
 * Keeps global tuning values and helpers for combat rolls and for loading prefabs. The constructor
 * writes the static growth rates, the per-tier crystal lists and the shop list, and NewInstance
 * runs it again to reset them. CaculProbability and GetIsHit draw from a shared random source, or
 * from a freshly seeded one when RdSeed is set. The InitGameObj methods pick a loader by platform,
 * LoadResLocal (Resources folders) or LoadResPacket (LoadAsssets), then clone the result and
 * attach it under an anchor. Each loader falls back to the other once when it finds nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using System;


//全局数据类
public class GameDate
{
    //设定数值
    public static float ExpGrowRate;
	public static float MaxExpGrouRate;
	public static float HpRecoverRate; //回合恢复比率
	public static List<float> CrystalGrowValue;
	public static List<int> MaxCrystal;
	public static float MaxCrystal_2;
	public enum ResType
    { 
        无,
        角色,
        特效,
        道具,
        UI,
        场景,
    }
    public static List<ItemDate.BaseItem> ShopItems;
    /// <summary>
    /// Writes static fields only; it runs through the m_Instance initializer and again on each
    /// NewInstance call, so any values changed in between are reset.
    /// </summary>
    public GameDate()
    {
        ExpGrowRate = 0.1f;
        MaxExpGrouRate = 100;
        HpRecoverRate = 0.1f;
        CrystalGrowValue = new List<float>();
        // Three entries: 1/12, 1/6 and 0.25.
        CrystalGrowValue.Add(1f/12);
        CrystalGrowValue.Add(1f/6);
        CrystalGrowValue.Add(0.25f);

		//为了配合2000的上限、平衡时间调整
        MaxCrystal = new List<int>();
		// Three caps: 1000, 1500 and 2000.
		MaxCrystal.Add(1000);
        MaxCrystal.Add(1500);
        MaxCrystal.Add(2000);
        ShopItems = new List<ItemDate.BaseItem>();

    }
    private static GameDate m_Instance = new GameDate();
    public static GameDate Instance()
    {
        return m_Instance;
    }

    /// <summary>
    /// Only these five names map to a type; any other string, null included, falls to default and
    /// returns 无.
    /// </summary>
    public ResType StringToResType(string type)
    {
        switch(type)
        {
            case "角色":
                return ResType.角色;
            case "特效":
                return ResType.特效;
            case "道具":
                return ResType.道具;
            case "UI":
                return ResType.UI;
            case "场景":
                return ResType.场景;
            default:
                return ResType.无;
                
        }
    }
    public static void NewInstance()
    {
        new GameDate();
    }
    public int RdSeed = 0;
    /// <summary>
    /// Next(0, 100) returns 0 to 99, so chance is a percent; chance 30 passes for
    /// 0..29, that is 30 of 100 rolls. A nonzero RdSeed gives a fresh Random each call, so the same
    /// seed always gives the same roll.
    /// </summary>
    public bool CaculProbability(float chance)
    {
        System.Random rd = null;
        if (RdSeed == 0){
            rd = GameHelper.RandomSource;
        }else{
            rd = new System.Random(RdSeed);
        }
        int dd = rd.Next(0, 100);
        // The roll is a whole number from 0 to 99, so a chance of 0 or less never passes and a
        // chance of 100 or more always passes.
        if (dd < chance)
        {
            return true;
        }
        return false;
    }
    public bool IsNewerMode = false;
    private static Dictionary<string, int> at;
    /// <summary>
    /// The hit chance rises with hit and falls with dodge, and it has a floor of 0.1 on top of the
    /// ratio. The roll is compared with &lt;=, so a chance above 1 always hits.
    /// </summary>
    public bool GetIsHit(int hit, int dodge)
    {
        System.Random random = null;
        if (RdSeed == 0){
            random = GameHelper.RandomSource;
        }else{
            random = new System.Random(RdSeed);
        }
        // Example: hit 100 and dodge 100 give 120/(120+80)+0.1 = 0.7. Hit 0 with any positive
        // dodge gives the floor of 0.1. Dodge 0 with a positive hit gives 1.1, which always hits.
        // If both are 0, 0/0 is NaN and the comparison below is false, so the attack misses.
        float comHit = (hit * 1.2f) / (hit * 1.2f + dodge * 0.8f) + 0.1f;
        double TempValue = random.NextDouble();
        if (TempValue <= comHit)
        {
            return true;
        }
        else
        {
            return false;
        }
    }


    /// <summary>
    /// Mobile builds try the packet loader first and editors try Resources first. On any other
    /// platform res stays null and the method returns null.
    /// </summary>
    public GameObject InitGameObj(string path, ResType type, Transform Anchor)
    { 
        if (path == string.Empty)
        {
            return null;
        }
        UnityEngine.Object res = null;

        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            res = LoadResPacket(path, type, false);
        }
        else if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
        { 
            res = LoadResLocal(path, type, false);
        }
        if (res == null)
        {
            return null;
        }
        GameObject go = (GameObject)UnityEngine.Object.Instantiate(res);
        // With a null anchor the clone stays at the root with the prefab's own transform.
        if (Anchor != null)
        {
            go.transform.parent = Anchor;
            go.transform.localScale = new Vector3(1, 1, 1);
            go.transform.localPosition = new Vector3(0, 0, 0);
        }
        return go;
    }
    /// <summary>
    /// Unlike InitGameObj, this always parents the clone, even to a null anchor. It keeps the
    /// clone's local z but zeroes x and y.
    /// </summary>
    public GameObject InitGameObjWithZ(string path, ResType type, Transform Anchor)
    {
        if (path == string.Empty)
        {
            return null;
        }
        UnityEngine.Object res = null;
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            res = LoadResPacket(path, type, false);
        }
        else if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
        {
            res = LoadResLocal(path, type, false);
        }
        if (res == null)
        {
            return null;
        }
        GameObject go = (GameObject)UnityEngine.Object.Instantiate(res);
        // Read before reparenting, because assigning transform.parent keeps the world position and
        // changes localPosition.
        float me_z = go.transform.localPosition.z;
        go.transform.parent = Anchor;
        go.transform.localScale = new Vector3(1, 1, 1);
        go.transform.localPosition = new Vector3(0, 0, me_z);
        return go;
    }

    /// <summary>
    /// Parents the clone under the object named "Panel". The loader is chosen by version, not by
    /// platform: LoadResLocal when myVersion is at least ServerVersion, LoadResPacket otherwise.
    /// Editors and mobile follow the same rule, and other platforms return null.
    /// </summary>
    public GameObject InitGameObjWithZ(string path, ResType type)
    {
        Transform parent = GameObject.Find("Panel").transform;
        
		if (path == string.Empty)
        {
            return null;
        }
        UnityEngine.Object res = null;
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if(LoadAsssets.Instance().myVersion >= LoadAsssets.Instance().ServerVersion)
            {
                res = LoadResLocal(path, type, false);
            }
            else
            {
                res = LoadResPacket(path, type, false);
            }
        }
        else if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
        {
            if (LoadAsssets.Instance().myVersion >= LoadAsssets.Instance().ServerVersion)
            {
                res = LoadResLocal(path, type, false);
            }
            else
            {
                res = LoadResPacket(path, type, false);
            }
        }
        if (res == null)
        {
            return null;
        }
        GameObject go = (GameObject)UnityEngine.Object.Instantiate(res);
        float me_z = go.transform.localPosition.z;
        go.transform.parent = parent;
        go.transform.localScale = new Vector3(1, 1, 1);
        go.transform.localPosition = new Vector3(0, 0, me_z);
        return go;
    }
    /// <summary>
    /// Maps the type to a Resources subfolder, for example 特效 with "hit" loads "Fx/hit". 场景 and 无
    /// have no case, so they load nothing here. With CBNull false a miss falls back to
    /// LoadResPacket with CBNull true, so the two loaders can call each other only once and never
    /// loop.
    /// </summary>
    UnityEngine.Object LoadResLocal(string path, ResType type,bool CBNull)
    {
        UnityEngine.Object res = null;
        switch (type)
        {
            case ResType.特效:
                res = Resources.Load("Fx/" + path);
                break;
            case ResType.角色:
                res = Resources.Load("Anim/" + path);
                break;
            case ResType.道具:
                res = Resources.Load("Item/" + path);
                break;
            case ResType.UI:
                res = Resources.Load("UI/" + path);
                break;
        }
        if (!CBNull && res == null)
        {
            res = LoadResPacket(path, type, true);
        }
        return res;
    }
    
    /// <summary>
    /// Mirror of LoadResLocal that goes through LoadAsssets by type and, on a miss, falls back once
    /// to Resources.
    /// </summary>
    UnityEngine.Object LoadResPacket(string path, ResType type,bool CBNull)
    {
        UnityEngine.Object res = null;
        switch (type)
        {
            case ResType.特效:
                res = LoadAsssets.Instance().LoadFx(path);
                break;
            case ResType.角色:
                res = LoadAsssets.Instance().LoadCharacter(path);
                break;
            case ResType.道具:
                res = LoadAsssets.Instance().LoadItem(path);
                break;
            case ResType.UI:
                res = LoadAsssets.Instance().LoadUI(path);
                break;
        }
        if (!CBNull && res == null)
        {
            res = LoadResLocal(path, type,true);
        }
        return res;
    }

    /// <summary>
    /// Clones an object already loaded, with the same z-keeping placement as the path-based
    /// overloads.
    /// </summary>
    public GameObject InitGameObjWithZ(GameObject Fxobj, Transform Anchor)
    {
        if (Fxobj == null)
        {
            return null;
        }
        GameObject go = (GameObject)UnityEngine.Object.Instantiate((UnityEngine.Object)Fxobj);
        float me_z = go.transform.localPosition.z;

        go.transform.parent = Anchor;
        go.transform.localScale = new Vector3(1, 1, 1);
        go.transform.localPosition = new Vector3(0, 0, me_z);
        return go;
    }
    /// <summary>
    /// The label shows symbel + Number + addString, for example "-", 25 and "" give "-25". The
    /// clone sits at z -101, and its tween runs from (0,0,-201) up to (0,300,-201) over dur. The
    /// scale changes x and y only.
    /// </summary>
    public void DropNumber(Transform Anchor, uint Number, string symbel,string addString, float dur,float scale, Color cl)
    {
        GameObject numb = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Fx/fx_dropNumber"));
        numb.transform.parent = Anchor;
        numb.transform.localPosition = new Vector3(0, 0, -101);
        numb.transform.localScale = new Vector3(1 * scale, 1 * scale, 1);
        numb.GetComponentInChildren<UILabel>().text = symbel + Number.ToString()+addString;
        numb.GetComponentInChildren<UILabel>().color = cl;
        numb.GetComponent<TweenPosition>().from = numb.transform.localPosition + new Vector3(0, 0, -100);
        numb.GetComponent<TweenPosition>().to = numb.transform.localPosition + new Vector3(0, 300, -100);
        numb.GetComponent<TweenPosition>().duration = dur;
    }

    //英雄属性显式变色代码
    public void SetValueColor(UILabel lb , int BaseValue, int CurValue)
    {
        // Green when the current value is above base, red when below, white when equal.
        if (CurValue > BaseValue)
        {
            lb.color = Color.green;
        }
        else if (CurValue < BaseValue)
        {
            lb.color = Color.red;
        }
        else
        {
            lb.color = Color.white;
        }
    }
}
