/*
 * Cycles the registered assistant tips in a single popup. Update waits TipPeriod seconds with no
 * tip, shows the next one for TipDuration seconds, hides it, and repeats. Tips are kept in
 * descending Priority order and picked round-robin through mCurTipIndex. GoTip forwards a click to
 * the current tip's button and drops tips other than 无 from the rotation.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("MM/ShareUI/AssisterTipMgr")]
public class UIAssisterTipMgr : MonoBehaviour
{
    public static UIAssisterTipMgr Instance = null;

    public GameObject UITip;
    public UILabel LbText;
    public float TipDuration = 5.0f;
    public float TipPeriod = 3.0f;

    private UIAssisterTip mCurTip = null;
    private float mCurDeltaTime = 0.0f;
    private float mCurDuration = 0.0f;

    private int mCurTipIndex = 0;
    List<UIAssisterTip> mTips = new List<UIAssisterTip>();

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    // Use this for initialization
    void Start()
    {
        if (UITip != null && UITip.gameObject.activeInHierarchy)
        {
            UITip.gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // mCurDeltaTime only counts while nothing is shown and is reset in SelectTip. With
        // defaults, a tip shows for 5 s, then the popup stays hidden 3 s.
        if (mCurTip == null)
        {
            mCurDeltaTime += Time.deltaTime;
            if (mCurDeltaTime >= TipPeriod)
            {
                SelectTip();
            }
        }
        else
        {
            mCurDuration += Time.deltaTime;
            if (mCurDuration >= TipDuration)
            {
                PlayTip(null);
            }
        }
    }

    public void SelectTip()
    {
        // With no tips, only the timer resets, so another check happens one period later.
        if (mTips.Count > mCurTipIndex)
        {
            PlayTip(mTips[mCurTipIndex]);
            
            if (++mCurTipIndex >= mTips.Count)
            {
                mCurTipIndex = 0;
            }
        }
        mCurDeltaTime = 0.0f;
    }

    public void GoTip()
    {
        if (mCurTip == null)
        {
            return;
        }

        if (mCurTip.BtnQuick != null)
        {
            UICamera.Notify(mCurTip.BtnQuick.gameObject, "OnClick", null);
        }

        // 无 tips stay in the rotation. Other tips are removed once used.
        if (mCurTip.EventTip != UIAssisterTip.EVENT_TIP.无)
        {
            RemoveTip(mCurTip);
            mCurTip = null;
            // SelectTip has already advanced the index past the current tip, so stepping back
            // after removal points at the tip that moved into its slot. Example: [A,B,C] showing
            // A, index 1; after removal [B,C], index 0 selects B.
            if (--mCurTipIndex < 0)
            {
                mCurTipIndex = 0;
            }
        }

        PlayTip(null);
    }

    public void AddTip(UIAssisterTip tip)
    {
        // A new tip goes before the first tip with strictly lower priority, so equal priorities
        // keep insertion order. Example: priorities [5,3] plus 4 gives [5,4,3], and plus 3 gives
        // [5,3,3].
        for (int i = 0; i < mTips.Count; ++i)
        {
            if (mTips[i].Priority < tip.Priority)
            {
                mTips.Insert(i, tip);
                return;
            }
        }
        mTips.Add(tip);
    }

    public void RemoveTip(UIAssisterTip tip)
    {
        mTips.Remove(tip);
    }

    /// <summary>
    /// Passing null hides the popup. Both cases restart the duration timer.
    /// </summary>
    public void PlayTip(UIAssisterTip tip)
    {
        mCurTip = tip;
        mCurDuration = 0.0f;

        if (UITip != null)
        {
            if (mCurTip != null)
            {
                if (!UITip.gameObject.activeInHierarchy)
                {
                    UITip.gameObject.SetActive(true);
                }
                if (LbText != null)
                {
                    LbText.text = mCurTip.Description;
                }
            }
            else if (UITip.gameObject.activeInHierarchy)
            {
                UITip.gameObject.SetActive(false);
            }
            
        }
    }
}
