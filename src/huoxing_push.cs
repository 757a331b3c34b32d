using UnityEngine;

public class huoxing_push : MonoBehaviour {

	public UISlider push1;
	public UIScrollBar push2;

	// Use this for initialization
	void Start () 
	{
		push2.scrollValue = 0.7f;
	}
	public void Restart()
	{
		Start();
	}
	
	// Update is called once per frame
	void Update () {
		// The slider mirrors the scroll bar, so the 0.7 start shows as 0.3.
		push1.sliderValue = 1 - push2.scrollValue;
	}
}
