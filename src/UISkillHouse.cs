/*
 * Feeds experience pills to a preview copy of a hero at an accelerating rate, then reports the
 * total eaten to the server. SelectNpc builds the copy from the chosen hero and WorkBegin starts
 * feeding. Update converts whole pills into experience and levels the copy up. WorkEnd submits the
 * count once the mansion level cap is reached or the pills run out. Update also lifts the copy to
 * the source hero's level whenever the source is ahead.
 */
using UnityEngine;

[AddComponentMenu("MM/ShareUI/SkillHouse")]
public class UISkillHouse : MonoBehaviour {

    public UICharacter UIHero;

    public int MaxSpeed = 1000;

    public float HasteTime = 5f;

    /// <summary>
    /// Pills per second, eased from 1 up to MaxSpeed over HasteTime seconds.
    /// </summary>
    private uint mCurSpeed = 1;

    private bool mIsWorking = false;

    private float mCurTime = 0f;

    /// <summary>
    /// Fractional pill remainder carried between frames; only whole pills become experience.
    /// </summary>
    private float mCurCount = 0f;

    /// <summary>
    /// Running total including fractions, truncated for the label and the submitted count.
    /// </summary>
    private float mTotal = 0f;

    public Transform FxAnchor;
    public GameObject fx_Lvup;

    //被吃道具总量
    public UILabel LbEatPillCount;

    /// <summary>
    /// Local count of remaining pills, reduced as pills are eaten; Mansion.Main itself is not
    /// changed here.
    /// </summary>
    private ulong mansionPill;

    private InstCharacter mHeroEatPill;

    private InstCharacter mSrcHero;

    // Use this for initialization
    void Start()
    {
        mansionPill = Mansion.Main.expPill;
    }

    // Update is called once per frame
    void Update()
    {
        if (mIsWorking)
        {
            //加速
            mCurTime += Time.deltaTime;
            if (mCurTime > HasteTime)
            {
                mCurTime = HasteTime;
            }
            // Example: MaxSpeed 1000, HasteTime 5 and 2.5 s elapsed give Lerp 500.5, which is
            // ceiled to 501 pills per second, or about 8.35 pills in a 60 fps frame.
            mCurSpeed = (uint)Mathf.CeilToInt(Mathf.Lerp(1f, (float)MaxSpeed, mCurTime / HasteTime));
            float count = (float)mCurSpeed * Time.deltaTime;
            // The carried fraction is below one, so the whole part taken below never exceeds the
            // stock and the unsigned subtraction cannot wrap.
            if ((float)mansionPill < count)
            {
                count = (float)mansionPill;
            }
            mCurCount += count;
            mTotal += count;
            uint tmpCount = (uint)mCurCount;
            if (tmpCount > 0)
            {
                // Adds PillToExp experience per whole pill, for example 8 pills at 10 each adds
                // 80.
                uint addExp = PurchasetMsg.Instance().PillToExp * tmpCount;
                mansionPill -= tmpCount;

                mHeroEatPill.Exp += addExp;
                mCurCount -= tmpCount;

                bool bEnd = false;
                // At most one level is gained per frame, and surplus experience carries into the
                // new level. The session stops once the copy reaches the mansion level.
                if (mHeroEatPill.Exp >= mHeroEatPill.ExpMax)
                {
                    mHeroEatPill.Exp -= mHeroEatPill.ExpMax;
                    mHeroEatPill.LvUp(mHeroEatPill.Lv + 1, BaseCharacter.CharacterList[mHeroEatPill.bsc.name]);
                    mHeroEatPill.ExpMax = InstCharacter.GetExpMax(mHeroEatPill.Lv);

                    ShowFx();

                    if (Mansion.Main.lv <= mHeroEatPill.Lv)
                    {
                        bEnd = true;
                        UIShowMsgError.Instance.OnShowErrorInfo(9076);
                    }
                }

                // Running out of pills ends the session only if the level cap has not already
                // ended it, so one message is shown.
                if (!bEnd && mansionPill < 1)
                {
                    bEnd = true;
                    UIShowMsgError.Instance.OnShowErrorInfo(9051);
                }

                if (bEnd)
                {
                    WorkEnd();
                }
            }
        }

        // Updated even when idle, so the label keeps the last total until WorkBegin resets it.
        if (LbEatPillCount != null)
        {
            LbEatPillCount.text = ((uint)mTotal).ToString();
        }

        //是否到达培养兵最大等级(需要把培养平的属性修改同步到被培养兵上)
        if (mSrcHero != null && mHeroEatPill != null)
        {
            // When the source hero is ahead, the copy takes its level, experience and cap.
            if (mSrcHero.Lv > mHeroEatPill.Lv)
            {
                BaseCharacter bcm = BaseCharacter.CharacterList[mSrcHero.bsc.name];
                mHeroEatPill.LvUp(mSrcHero.Lv, bcm);
                mHeroEatPill.Exp = mSrcHero.Exp;
                mHeroEatPill.ExpMax = InstCharacter.GetExpMax(mSrcHero.Lv);

                ShowFx();
            }
        }
    }

    public void ShowFx()
    {
        if (fx_Lvup == null || FxAnchor == null)
        {
            return;
        }

        GameObject go = Instantiate(fx_Lvup) as GameObject;
        go.transform.parent = FxAnchor;
        go.transform.localPosition = new Vector3(0, 0, 0);
        go.transform.localScale = new Vector3(1f, 1f, 1f);
    }

    /// <summary>
    /// Refuses to start when the hero is at or above the mansion level or no pills remain, showing
    /// the matching error code.
    /// </summary>
    private void WorkBegin()
    {
        if (UIHero == null || UIHero.InstChar == null)
        {
            return;
        }

        if (Mansion.Main.lv <= UIHero.InstChar.Lv)
        {
            UIShowMsgError.Instance.OnShowErrorInfo(9076);
            return ;
        }
        
        if (Mansion.Main.expPill < 1)
        {
            UIShowMsgError.Instance.OnShowErrorInfo(9051);
            return;
        }

        mIsWorking = true;
        mCurTime = 0f;
        mCurCount = 0f;
        mTotal = 0f;

        mansionPill = Mansion.Main.expPill;
    }

    private void WorkEnd()
    {
        if (!mIsWorking)
        {
            return;
        }
        mIsWorking = false;

        // Submits the truncated total, dropping the fractional part of mTotal.
        CharacterMsg.Instance().SubmitHeroEatPill(UIHero.InstChar.name, (uint)mTotal);
    }

    /// <summary>
    /// Runs the same checks as WorkBegin but asks the server to do the whole feed in one request.
    /// </summary>
    private void EatFast()
    {
        if (UIHero == null || UIHero.InstChar == null)
        {
            return;
        }

        if (Mansion.Main.lv <= UIHero.InstChar.Lv)
        {
            UIShowMsgError.Instance.OnShowErrorInfo(9076);
            return;
        }

        if (Mansion.Main.expPill < 1)
        {
            UIShowMsgError.Instance.OnShowErrorInfo(9051);
            return;
        }

        CharacterMsg.Instance().SubmitHeroEatPillFast(UIHero.InstChar.name);
    }

    /// <summary>
    /// Takes the hero from UICorpsGrid.CurGrid and ignores an empty slot.
    /// </summary>
    private void OnSelectGrid()
    {
        if (UICorpsGrid.CurGrid.UIHero == null || UICorpsGrid.CurGrid.UIHero.InstChar == null)
        {
            return;
        }

        SelectNpc(UICorpsGrid.CurGrid.UIHero.InstChar);
    }

    /// <summary>
    /// Feeding changes only a fresh copy shown in UIHero. The chosen hero is kept as mSrcHero for
    /// the level sync in Update.
    /// </summary>
    public void SelectNpc(InstCharacter inst)
    {
        mSrcHero = inst;

        BaseCharacter bcm = BaseCharacter.CharacterList[inst.bsc.name];
        mHeroEatPill = new InstCharacter();
        mHeroEatPill.Create(bcm);

        mHeroEatPill.LvUp(inst.Lv, bcm);
        mHeroEatPill.Exp = inst.Exp;
        mHeroEatPill.ExpMax = InstCharacter.GetExpMax(inst.Lv);

        if (UIHero != null)
        {
            UIHero.InstChar = mHeroEatPill;
        }
    }
}
