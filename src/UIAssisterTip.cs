/*
 * Marks a button or event that the assistant can suggest. On its first Update it checks its
 * condition once and, if the condition holds, registers itself with UIAssisterTipMgr, which orders
 * tips by Priority and shows Description. EventTip 无 always registers. The other handled values
 * depend on game state.
 */
using UnityEngine;

[AddComponentMenu("MM/ShareUI/AssisterTip")]
public class UIAssisterTip : MonoBehaviour
{
    public enum EVENT_TIP
    {
        无,
        治疗将领,
        将魂合成,
        强化技能,
        功能解锁,
        收取仙石,
    }

    public EVENT_TIP EventTip;
    public int Priority;

    public BoxCollider BtnQuick;
    public string Description = string.Empty;

    private bool mHasInit = false;

    // Use this for initialization
    void Start()
    {
    }
    
    // Update is called once per frame
    void Update()
    {
        // mHasInit makes the check run exactly once, on the first frame after Start, so the
        // manager's Awake has already set Instance.
        if (!mHasInit)
        {
            checkTip();
            mHasInit = true;
        }
    }

    void checkTip()
    {
        // A tip whose quick button exists but is inactive is never registered.
        if (BtnQuick != null && !BtnQuick.gameObject.activeInHierarchy)
        {
            return;
        }

        if (EventTip == EVENT_TIP.无)
        {
            UIAssisterTipMgr.Instance.AddTip(this);
            return;
        }

        bool hasTipForTrigger = false;
        switch (EventTip)
        {
        // Registers only while the unlock manager exists and reports a locked function.
        case EVENT_TIP.功能解锁:
            if (UIUnlockGameFuncMgr.Instance != null)
            {
                if (UIUnlockGameFuncMgr.Instance.HaseLockedFunc())
                {
                    hasTipForTrigger = true;
                    mHasInit = true;
                }
            }
            break;
        case EVENT_TIP.收取仙石:
            if (Mansion.Main.PillDevice != null)
            {
                // Registers only when the device count has reached or passed countMax.
                if (Mansion.Main.PillDevice.curCount >= Mansion.Main.PillDevice.countMax)
                {
                    hasTipForTrigger = true;
                }
            }
            break;
            // Any other value never registers.
            default:
            break;
        }

        if (hasTipForTrigger)
        {
            UIAssisterTipMgr.Instance.AddTip(this);
        }
    }
}
