/*
 * Once at start, rescales the object's distance from its layer's camera by 480 over the camera's
 * pixel width, keeping the same direction.
 */
using UnityEngine;

[AddComponentMenu("MM/ShareUI/ParticleScale")]
public class UIParticleScale : MonoBehaviour {
	UIRoot root;
	Vector3 pos;
	
	// Use this for initialization
	void Start () {
		pos = transform.position;
	
		Camera cur = NGUITools.FindCameraForLayer(gameObject.layer);
		Rect rect = cur.pixelRect;
		// Example: a 960-pixel-wide camera gives 0.5, so an object 10 units from the camera ends 5
		// units away on the same line.
		float scale = 1.0f / rect.width * 480.0f;
				
		Vector3 point = pos;
			
		Vector3 line = point - cur.transform.position;
		float count = line.magnitude;
		line.Normalize();
		
		
		point = line * count * scale + cur.transform.position;
		
		transform.position = point;

		
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	
	void LateUpdate () {
		

	}
	

	
	
}
