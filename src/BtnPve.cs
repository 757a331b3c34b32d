using UnityEngine;

public class BtnPve : MonoBehaviour {
    GameObject stagedate;
    GameObject characterdate;
	// Use this for initialization
	void Start () {
        stagedate = GameObject.Find("StageDate");
        characterdate = GameObject.Find("CharacterDate");
	}
	
	// Update is called once per frame
	void Update () {
	
	}
    void OnClick()
    {
        // Saves level state before loading the chapter and advances the play progress count.
        Assign.Instance().SaveLevel();
        UILoading.Instance.LoadScene("Chapter01");
        Date.playProgress++;
    }
}
