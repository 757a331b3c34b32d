using UnityEngine;

public class dila_zailai : MonoBehaviour {
	
	public GameObject mother;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnClick(){
		// Restarts timing and the count but keeps the same target, because ReSetNum is not called.
		mother.GetComponent<dila_ctrl>().Begin();
	}
}
