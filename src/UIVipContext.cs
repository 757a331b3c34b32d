/*
 * Shows one VIP level's name, description, gradePrice and reward from its VipContext every frame.
 * The reward is reassigned only when it no longer equals InstData.reward.
 */
using UnityEngine;

public class UIVipContext : MonoBehaviour {

	public UILabel LbName;
	public UILabel LbDesc;
	public UILabel LbPrice;
	public UIRewardInfo VipReward;
	
	public VipContext InstData { get; set; }
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		UpdateUI();
	}
	
	private void UpdateUI() {
		if (InstData == null) return;
		
		if (LbName != null) {
			LbName.text = InstData.name;
		}
		
		if (LbDesc != null) {
			LbDesc.text = InstData.desc;
		}
		
		if (LbPrice != null) {
			LbPrice.text = InstData.gradePrice.ToString();
		}
		
		if (VipReward != null && !VipReward.InstRewardInfo.Equals(InstData.reward)) {
			VipReward.InstRewardInfo = InstData.reward;
		}
	}
}
