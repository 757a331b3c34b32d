/*
 * Pill house panel. It keeps its device widget bound to the player's pill device. On collection,
 * once the reply reports the amount, it shows a floating gain number with a collecting effect.
 */
using UnityEngine;

[AddComponentMenu("MM/ShareUI/PillHouse")]
public class UIPillHouse : MonoBehaviour {
	
	public UIHouseDevice UI_Device;
	public Transform DropPos;
	
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
		// Rebinds whenever Mansion.Main.PillDevice is replaced by a different object.
		if (UI_Device != null && UI_Device.InstDevice != Mansion.Main.PillDevice) {
			UI_Device.InstDevice = Mansion.Main.PillDevice;	
		}
	}
	
	public void ColletPill() {
		CharacterMsg.Instance().SubmitCollectPill();
		Date.Instance().GetCrystal += GetCrystal;
	}
	
	void GetCrystal(uint pill) {
		
		if (DropPos == null) {
			return;	
		}
		
		GameObject messageObj = GameDate.Instance().InitGameObj("fx_dropNumber", GameDate.ResType.特效, DropPos);

        messageObj.transform.FindChild("number").GetComponent<UILabel>().text = "+" + pill.ToString();
		
		// Having shown the number, the handler removes itself from the event, so one subscription
		// handles one reply.
		Date.Instance().GetCrystal -= GetCrystal;


        GameObject pillCollectingFx = GameDate.Instance().InitGameObjWithZ("UI-FX_DanLuShouQu", GameDate.ResType.特效, messageObj.transform);
        pillCollectingFx.transform.localPosition += new Vector3(-50, 0, 0);
	}
	
	

}
