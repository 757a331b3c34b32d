/*
 * Shows the current stove device and its upgrade, read from the static sCurDev and sUpdateDev,
 * which are set outside this class. While sUpdateDev is null, Start requests the data. Update
 * rebinds each UIHouseDevice only when its reference differs. A null sUpdateDev switches the view
 * to the max-level object and hides the upgrade button.
 */
using UnityEngine;

[AddComponentMenu("MM/ShareUI/UpdateStove")]
public class UIUpdateStove : MonoBehaviour {

	public  UIHouseDevice UICurDevice;
	public  UIHouseDevice UIUpdateDevice;
	
	public UILabel LbUnlockLevel;
	public GameObject ObjBtnUpdate;
	public GameObject ObjUpdateMax;
	
	public static HouseDevice sCurDev { get; set; }
	public static HouseDevice sUpdateDev { get; set; }
	
	// Use this for initialization
	void Start () {	
		if (sUpdateDev == null) {
			CharacterMsg.Instance().SubmitUpdateStove();
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (UICurDevice != null && UICurDevice.InstDevice != sCurDev) {
			UICurDevice.InstDevice = sCurDev;
		}
		
		// The label is rewritten only when the upgrade device changes, and shows its key, or
		// nothing when there is no upgrade.
		if (UIUpdateDevice != null && UIUpdateDevice.InstDevice != sUpdateDev) {
			UIUpdateDevice.InstDevice = sUpdateDev;
			
			if (LbUnlockLevel != null) {
				if (sUpdateDev != null) {
					LbUnlockLevel.text = sUpdateDev.key;
				}else{
					LbUnlockLevel.text = string.Empty;
				}
			}
			
		}

        if (sUpdateDev == null)
        {
            if (ObjBtnUpdate != null && ObjBtnUpdate.activeInHierarchy)
            {
                ObjBtnUpdate.SetActive(false);
            }

            if (ObjUpdateMax != null && !ObjUpdateMax.activeInHierarchy)
            {
                ObjUpdateMax.SetActive(true);
            }
        }
        else
        {
            if (ObjBtnUpdate != null && !ObjBtnUpdate.activeInHierarchy)
            {
                ObjBtnUpdate.SetActive(true);
            }

            if (ObjUpdateMax != null && ObjUpdateMax.activeInHierarchy)
            {
                ObjUpdateMax.SetActive(false);
            }
        }
	}
	
	public void UpdateStove() {
		// Without a next device there is nothing to upgrade, so no request is sent.
		if (sUpdateDev == null) return;
		
		CharacterMsg.Instance().SubmitUpdateStoveComplete();
	}
}
