/*
 * Unlocks a guard. Start shows the unlock price in gold. OnClick sends an unlock request for the
 * shown character with UnLock as the callback. UnLock re-reads the guard from the mansion and,
 * only if it is now unlocked, shows EnableTarget and hides this button.
 */
using UnityEngine;

public class BtnUnLock : MonoBehaviour {
    public UICharacter Hero;
    public UILabel LbSpendUnlock;
    public GameObject EnableTarget;
    Mansion.GuardInfo guarder;
	// Use this for initialization
	void Start () {
        if (LbSpendUnlock != null)
        {
            LbSpendUnlock.text = PurchasetMsg.Instance().UnlockGuardGold.ToString();
        }
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnClick()
    {
        // The request is sent only when both the character view and the target are assigned.
        if( Hero != null && EnableTarget != null )
        {
            Date.Instance().SubmitUnlockGuarder( Hero.InstChar.bsc.name, UnLock );
        }
    }

    void UnLock()
    {
        guarder = Mansion.Main.GetGuard( Hero.InstChar.bsc.name );
        // Checking unlock on fresh mansion data means the UI changes only when that data confirms
        // the unlock.
        if ( guarder != null && guarder.unlock )
        {
            if(EnableTarget != null)
            {
                EnableTarget.SetActive( true );
            }
            // Hiding this button after showing the target swaps the unlock button for the target.
            gameObject.SetActive( false );
        }
    }
}
