using UnityEngine;

[AddComponentMenu("MM/ShareUI/Payment")]
public class UIPayment : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	void Payment () {
		// Hands the payment flow to the SDK wrapper.
		SDKPluginWrapper.Instance.payment();
	}
}
