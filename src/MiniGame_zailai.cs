/*
 * On click, re-shows rule and kaishi if they are assigned, then restarts the game on mother by
 * type: ZaiLai for dapigu, ReSetNum for dila, Begin for huoxing.
 */
using UnityEngine;

public class MiniGame_zailai : MonoBehaviour {

	public GameObject rule;
	public GameObject kaishi;
	public GameObject mother;
	
	//加入游戏类型后
	public GameType type;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	void OnClick(){
		//重置界面显示
		if(rule != null){
			rule.SetActive(true);
		}
		if(kaishi != null){
			kaishi.SetActive(true);
		}
		
		if(mother != null){
			// Only these three values are handled, and each case needs mother to hold the matching
			// component.
			switch(type){
			case GameType.dapigu:
				mother.GetComponent<dapigu_ctl>().ZaiLai();
				break;
			case GameType.dila:
				mother.GetComponent<dila_ctrl>().ReSetNum();
				break;
			case GameType.huoxing:
				//重启
				mother.GetComponent<huoxing_fear>().Begin();
				break;
			}
		}
		
	}

	public enum GameType {
		dapigu = 0,
		huoxing = 1,
		dila = 2,
	}
}
