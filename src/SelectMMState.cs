/*
 * Drives one sprite from the first slot of Mansion.Main.MMFormation. While IsShowSkill is set,
 * ShowSkill runs every frame and uses that slot's bsc name as the sprite. ShowState instead picks
 * a mood sprite for the given state. Both hide the sprite when the formation is empty or its first
 * slot is null.
 */
using UnityEngine;

public class SelectMMState : MonoBehaviour {
		public UISprite MMSkill;
		public bool IsShowSkill=false;
		// Use this for initialization
		void Start () {
		
		}
	
		// Update is called once per frame
		void Update () {
				if(IsShowSkill){
						ShowSkill();
				}
		}
		public void ShowSkill(){
				// Leaves the sprite untouched while no Mansion.Main exists.
				if(Mansion.Main==null){
						return;
				}
				if(Mansion.Main.MMFormation.Count!=0 && Mansion.Main.MMFormation[0]!=null){
						if(MMSkill!=null){
								MMSkill.gameObject.SetActive(true);
								MMSkill.spriteName=Mansion.Main.MMFormation[0].bsc.name;
								MMSkill.MakePixelPerfect();
						}
				}else if(MMSkill!=null){
								MMSkill.gameObject.SetActive(false);
						}
				
		}
		public void ShowState(Room.MMstate state){
				// Mansion.Main is read here without a check, so callers must ensure it is set.
				if(Mansion.Main.MMFormation.Count!=0 && Mansion.Main.MMFormation[0]!=null){
						if(MMSkill!=null){
								MMSkill.gameObject.SetActive(true);
								// Any other state keeps the previous sprite name.
								switch(state){
								case Room.MMstate.good:
										MMSkill.spriteName="高兴";
										break;
								case Room.MMstate.normal:
										MMSkill.spriteName="正常";
										break;
								case Room.MMstate.bad:
										MMSkill.spriteName="不高兴";
										break;
								}
								
						}
				}else if(MMSkill!=null){
						MMSkill.gameObject.SetActive(false);
				}
		}
}
