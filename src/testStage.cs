/*
 * On start, spawns copies of the Date/CharacterDate and Date/StageDate prefabs from Resources; on
 * click, reads the label text under the Input_hero and Input_stage objects.
 */
using UnityEngine;

public class testStage : MonoBehaviour
{
	GameObject characterdate;
	GameObject stagedate;

	// Use this for initialization
	void Start () 
	{
		characterdate=(GameObject)Instantiate (Resources.Load ("Date/CharacterDate"));
		stagedate=(GameObject)Instantiate (Resources.Load ("Date/StageDate"));
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	void OnClick()
	{
		string id;

		string heroid=GameObject.Find("Input_hero").transform.GetComponentInChildren<UILabel>().text;
		id=GameObject.Find("Input_stage").transform.GetComponentInChildren<UILabel>().text;
	}
}
