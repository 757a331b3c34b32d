using UnityEngine;

public class SetEulerAngel : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Both points are ignored; the rotation is always a fixed 35 degrees about z.
	/// </summary>
	public void DoWork(Vector3 fromP,Vector3 toP)
	{
		transform.localEulerAngles = new Vector3(0,0,35);
	}
}
