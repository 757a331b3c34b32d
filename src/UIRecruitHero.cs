/*
 * Runs the hero recruit screen. Start either asks for the recruit list, which first needs hero
 * data (tracked by mbWaitStart), or binds an existing list through Init. Init gives the entries of
 * Mansion.Main.RecruitHeros to the UIRecruitHero_Btn objects it finds in the scene and hides them
 * while sprite animations play; Update shows them again once an animation stops. Update also
 * refreshes the token, hero-count and ten-recruit price labels and creates the idle scene effect.
 * RecruitEx1 and RecruitEx3 compare money or gold with the ten-recruit price before sending the
 * request, and ShowRecruit10 and ShowRecruitFx show the results as a soul, a hero or an item.
 */
using System;
using System.Linq;
using UnityEngine;

[AddComponentMenu("MM/ShareUI/RecruitHero")]
public class UIRecruitHero : MonoBehaviour
{
    public static UIRecruitHero Instance;

    /// <summary>
    /// Grid包含的UICharacter属性或者对象池所需的模板
    /// </summary>
    public UIGrid Grid;
    public UICharacter PrefabCharacter;
    public UILabel LbMaxToken;
    public UILabel LbHeroCount;

    /// <summary>
    /// Set by GetRecruitList when no hero data exists yet, and cleared by Update once guards are
    /// present as well.
    /// </summary>
    private bool mbWaitStart = false;

    public Transform FxAnchor;
    public Transform FxAnchorHero;
    public GameObject SoulPrefab;
    public GameObject HeroPrefab;
    public GameObject EquipPrefab;

	// 两组招募的操作界面：十一招募和一个一个招募
    public UILabel LbRecruit10Money;
    public UILabel LbRecruit10Gold;

    public GameObject Recruit10List;
    /// <summary>
    /// Ten result slots; ShowRecruit10 looks in each one for the children named "Soul",
    /// "chaaracter" and "JianghunList-Item".
    /// </summary>
    public GameObject[] Recruit10Objs = new GameObject[10];
    void Awake()
    {
        Instance = this;
    }
    void OnDestroy()
    {
        Instance = null;
    }

	void Start () 
    {
        if (Mansion.Main.RecruitHeros == null)
        {
            GetRecruitList();
        }
        else
        {
            Init(false);
        }

        if (LbMaxToken != null)
        {
            LbMaxToken.text = Mansion.Main.heroToken.ToString();
        }
	}
	
    /// <summary>
    /// Found once by Init with FindObjectsOfType and kept for later calls; Update reads both arrays
    /// while an intro is playing.
    /// </summary>
    private UIRecruitHero_Btn[] mRecruits;
    private UISpriteAnimation[] mSptAnims;
    private bool bIsPlayingAnim = false;
	void Update () 
    {
        // Hero data comes first, then guards; while heroes exist but guards don't, the guard
        // request is sent again on each frame. The recruit list is requested only if it is still
        // missing, and the flag is cleared in both cases.
        if (mbWaitStart && BaseCharacter.CharacterList.Count > 0)
        {
            if (BaseCharacter.GuardList.Count > 0)
            {
                if (Mansion.Main.RecruitHeros == null)
                {
                    CharacterMsg.Instance().SubmitGetRecruit(1);
                }
                mbWaitStart = false;
            }
            else 
            {
                CharacterMsg.Instance().SubmitGetNpcGuard();
            }
        }

        if (LbMaxToken != null)
        {
            LbMaxToken.text = Mansion.Main.heroToken.ToString();
        }

        if (LbHeroCount != null)
        {
            // Shows owned heroes over the hero limit, for example "5/20".
            LbHeroCount.text = Mansion.Main.HeroNpces.Count.ToString() + "/" + Mansion.Main.heroCount.ToString();
        }

        // The intro ends as soon as any one animation has stopped; then every button, with its
        // hero and soul objects, is shown again, and the break makes this happen once.
        if (bIsPlayingAnim)
        {
            for (int i = 0; i < mSptAnims.Length; i++)
            {
                if (mSptAnims[i] != null && !mSptAnims[i].isPlaying)
                {
                    bIsPlayingAnim = false;
                    for (int j = 0; j < mRecruits.Length; j++)
                    {
                        UIRecruitHero_Btn temp = mRecruits[j];
                        if (temp != null)
                        {
                            temp.gameObject.SetActive(true);

                            if (temp.UIHero != null)
                            {
                                temp.UIHero.gameObject.SetActive(true);
                            }

                            if (temp.HeroSoul != null)
                            {
                                temp.HeroSoul.gameObject.SetActive(true);
                            }
                        }
                    }

                    break;
                }
            }
        }

        // The scene effect is made only while both effects are absent; after ShowRecruitFx sets
        // mFxRecruit, it is not made again.
        if (mFxScene == null && mFxRecruit == null)
        {
            mFxScene = GameDate.Instance().InitGameObjWithZ(
                "UI-FX_ZhaoMuHun", GameDate.ResType.特效, FxAnchor);
        }

        // 客户端推送给本地需要招募一下东西需要多少钱
        if (LbRecruit10Money != null)
        {
            LbRecruit10Money.text = PurchasetMsg.Instance().Recruit10Money.ToString();
        }

        // 客户端推送给本地需要招募一下东西需要多少黄玉
        if (LbRecruit10Gold != null)
        {
            LbRecruit10Gold.text = PurchasetMsg.Instance().Recruit10Gold.ToString();
        }
	}

    // 这个表中时一个场景，都是可以招募的
    public void Init(bool playAnim)
    {
        //顺序对应,开始动画
        if (Mansion.Main.RecruitHeros == null)
        {
            return;
        }

        // The scene lookups run only on the first Init, and later calls reuse them.
        if (mRecruits == null)
        {
            mRecruits = FindObjectsOfType(typeof(UIRecruitHero_Btn)) as UIRecruitHero_Btn[];
            mSptAnims = FindObjectsOfType(typeof(UISpriteAnimation)) as UISpriteAnimation[];
        }

        if (mSptAnims != null)
        {
            for (int i = 0; i < mSptAnims.Length; i++)
            {
                if (mSptAnims[i] != null)
                {
                    // Every animation restarts, and any non-null one marks the intro as playing,
                    // which hides the buttons below until Update sees one finish.
                    mSptAnims[i].Reset();
                    bIsPlayingAnim = true;
                }
            }
        }

        for (int i = 0; i < Mansion.Main.RecruitHeros.Count; i++)
        {
            // Button i gets list entry i, so mRecruits needs at least as many entries as
            // RecruitHeros.
            UIRecruitHero_Btn temp = mRecruits[i];
            if (temp != null)
            {
                temp.InstData = Mansion.Main.RecruitHeros[i];

                if (bIsPlayingAnim)
                {
                    temp.gameObject.SetActive(false);

                    if (temp.UIHero != null)
                    {
                        temp.UIHero.gameObject.SetActive(false);
                    }

                    if (temp.HeroSoul != null)
                    {
                        temp.HeroSoul.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    public void GetRecruitList()
    {
        if (BaseCharacter.CharacterList.Count > 0)
        {
            // 不需要发送消息刷新，因为HeroMsg已经发送此消息
        }
        else
        {
            // Without hero data, heroes are requested here, and Update continues the flow once
            // they arrive.
            mbWaitStart = true;
            CharacterMsg.Instance().SubmitGetNpcHero();
        }
    }

    //根据名字查找，该英雄可以招募
    public void RecruitHero(string name)
    {
        //可以招募，通过名字查找，UIRecruitHero表中的该英雄可以招募，将token更改为0，该英雄即可招募上
        for (int i = 0; i < Mansion.Main.RecruitHeros.Count; i++)
        {
            // Only the first entry whose name matches gets its token set to 65535; with no match,
            // nothing changes.
            if (!name.Equals(Mansion.Main.RecruitHeros[i].name))
            {
                continue;
            }

            // 发服务器之前也是在本地直接修改了，没有增量获知可召集的列表
            Mansion.Main.RecruitHeros[i].token = 65535;
            break;
        }
    }

    private void RecruitEx1()
    {
        if (Mansion.Main.money < PurchasetMsg.Instance().Recruit10Money)
        {
            // If money is below the ten-recruit price, error 9049 is shown and nothing is sent.
            UIShowMsgError.Instance.OnShowErrorInfo(9049);
            return;
        }

        CharacterMsg.Instance().SubmitGetRecruit10(1);
    }

    private void RecruitEx3()
    {
        if (Mansion.Main.gold < PurchasetMsg.Instance().Recruit10Gold)
        {
            // The gold variant shows error 9048 when gold is short and sends argument 3 instead of
            // 1.
            UIShowMsgError.Instance.OnShowErrorInfo(9048);
            return;
        }

        CharacterMsg.Instance().SubmitGetRecruit10(3); 
    }

    // 这个表中物品名字不固定
    public void ShowRecruit10(string[] names, ushort[] counts)
    {
        // Arrays with fewer than ten entries are ignored entirely.
        if (names.Length < 10 || counts.Length < 10)
        {
            return;
        }

        if (Recruit10List != null)
        {
            Recruit10List.SetActive(true);
        }

        for (int i = 0; i < Recruit10Objs.Length; i++)
        {
            if (Recruit10Objs[i] == null)
            {
                continue;
            }

            UIHeroSoul baseItem = Recruit10Objs[i].transform.FindChild("Soul").GetComponent<UIHeroSoul>();
            UICharacter baseChar = Recruit10Objs[i].transform.FindChild("chaaracter").GetComponent<UICharacter>();

            UIItem item = Recruit10Objs[i].transform.FindChild("JianghunList-Item").GetComponent<UIItem>();

            // A name with the 将魂 suffix shows a soul from SoulItemList; a name in CharacterList
            // shows a hero; any other name shows an item from ItemList. Only the matching child
            // stays active.
            if (names[i].EndsWith("将魂"))
            {
                HeroSoul soulItem = BaseItem.SoulItemList[names[i]] as HeroSoul;
                baseItem.baseItem = soulItem;
                baseItem.gameObject.SetActive(true);
                if (baseChar != null)
                {
                    baseChar.gameObject.SetActive(false);
                }
                if (item != null)
                {
                    item.gameObject.SetActive(false);
                }
            }
            else if (BaseCharacter.CharacterList.ContainsKey(names[i]))
            {
                BaseCharacter charData = BaseCharacter.CharacterList[names[i]];
                InstCharacter instChar = new InstCharacter();
                instChar.Create(charData);
                // The shown hero is a fresh instance built from its base data and passed through
                // QualityUp(1, charData).
                instChar.QualityUp(1, charData);
                baseChar.InstChar = instChar;

                UIRecruitHeroToSoul itemToSoul = Recruit10Objs[i].GetComponentInChildren<UIRecruitHeroToSoul>();
                // A count of 3 shows "3" on the hero's tip, and a count of 0 hides the tip.
                if (counts[i] != 0)
                {
                    itemToSoul.Show(counts[i]);
                }
                else
                {
                    itemToSoul.Hide();
                }

                if (baseItem != null)
                {
                    baseItem.gameObject.SetActive(false);
                }

                if (item != null)
                {
                    item.gameObject.SetActive(false);
                }
                baseChar.gameObject.SetActive(true);
            }
            else
            {
                BaseItem baseItemData = BaseItem.ItemList[names[i]];
                item.baseItem = baseItemData;
                item.gameObject.SetActive(true);

                if (baseChar != null)
                {
                    baseChar.gameObject.SetActive(false);
                }
                if (baseItem != null)
                {
                    baseItem.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// mFxScene is the idle scene effect and mFxRecruit the result effect; once mFxRecruit is set,
    /// Update no longer recreates the scene effect.
    /// </summary>
    private GameObject mFxScene;
    private GameObject mFxRecruit;

    /// <summary>
    /// mFxScene播放完以后主动调用的播放另一特效的接口
    /// </summary>
    public void ShowRecruitFx(string name, int count)
    {
        if (mFxScene != null)
        {
            mFxScene.SetActive(false);
            GameObject.DestroyObject(mFxScene);
        }

        // Souls, and names missing from CharacterList, use the JiangHunAnchor effect under
        // FxAnchor; known heroes use the JiangLingAnchor effect under FxAnchorHero.
        if (name.Contains("将魂") || !BaseCharacter.CharacterList.ContainsKey(name))
        {
            GameObject prefab = GameDate.Instance().InitGameObjWithZ(
                "UI-FX_JiangLingZhaoMuOver", GameDate.ResType.特效, FxAnchor);

            Transform jianghunCenter = prefab.transform.FindChild("Anchor").FindChild("JiangHunAnchor");
            jianghunCenter.gameObject.SetActive(true);

            // Souls are drawn with SoulPrefab from SoulItemList, and other names with EquipPrefab
            // from ItemList.
            if (name.Contains("将魂"))
            {
                // 将魂给出
                if (SoulPrefab != null)
                {
                    GameObject obj = GameObject.Instantiate(SoulPrefab) as GameObject;
                    obj.transform.parent = jianghunCenter;
                    obj.transform.localPosition = new Vector3(0, 0, 0);
                    obj.transform.localScale = new Vector3(1, 1, 1);
                    obj.name = name;

                    UIHeroSoul baseSoul = obj.GetComponent<UIHeroSoul>();
                    if (baseSoul != null)
                    {
                        baseSoul.baseItem = BaseItem.SoulItemList[name];
                    }
                }
            }
            else 
            {
                // 将魂不给出
                {
                    // 装备
                    if (EquipPrefab != null)
                    {
                        GameObject obj = GameObject.Instantiate(EquipPrefab) as GameObject;
                        obj.transform.parent = jianghunCenter;
                        obj.transform.localPosition = new Vector3(0, 0, 0);
                        obj.transform.localScale = new Vector3(1, 1, 1);
                        obj.name = name;

                        UIItem baseItem = obj.GetComponent<UIItem>();
                        if (baseItem != null)
                        {
                            baseItem.baseItem = BaseItem.ItemList[name];
                        }
                    }
                }
            }

            mFxRecruit = prefab;
        }
        else
        {
            GameObject prefab = GameDate.Instance().InitGameObjWithZ(
                "UI-FX_JiangLingZhaoMuZhengRen", GameDate.ResType.特效, FxAnchorHero);
            Transform jianglingCenter = prefab.transform.FindChild("Anchor").FindChild("JiangLingAnchor");
            jianglingCenter.gameObject.SetActive(true);

            // 英雄
            if (jianglingCenter != null && HeroPrefab != null)
            {
                GameObject obj = GameObject.Instantiate(HeroPrefab) as GameObject;
                obj.transform.parent = jianglingCenter;
                obj.transform.localPosition = new Vector3(0, 0, 0);
                obj.transform.localScale = new Vector3(1, 1, 1);
                obj.name = name;

                UICharacter baseChar = obj.GetComponent<UICharacter>();
                if (baseChar != null)
                {
                    BaseCharacter charData = BaseCharacter.CharacterList[name];
                    InstCharacter instChar = new InstCharacter();
                    instChar.Create(charData);
                    instChar.QualityUp(1, charData);
                    baseChar.InstChar = instChar;
                }

                // 招募和降级显示的东西（投石可将魂个数）
                UIRecruitHeroToSoul itemToSoul = prefab.GetComponentInChildren<UIRecruitHeroToSoul>();
                // The count is narrowed to ushort; a non-zero count is shown on the tip and zero
                // hides it.
                if (count != 0)
                {
                    itemToSoul.Show((ushort)count);
                }
                else
                {
                    itemToSoul.Hide();
                }
            }

            mFxRecruit = prefab;
        }
    }
}
