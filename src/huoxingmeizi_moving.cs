using UnityEngine;

public class huoxingmeizi_moving : MonoBehaviour {
	private GameObject anchor01;
	private GameObject mine;
	// Use this for initialization
	void Start () {
		anchor01 = GameObject.Find("anchor01");
	}
	
	// Update is called once per frame
	void Update () {
		// Copies the anchor position every frame so this object follows it; anchor01 must exist
		// when Start runs.
		transform.position = new Vector3(anchor01.transform.position.x,anchor01.transform.position.y,anchor01.transform.position.z);
	}
}
