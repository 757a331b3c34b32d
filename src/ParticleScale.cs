/*
 * Keeps a particle effect at its own scale under scaled NGUI parents. Before each render it passes
 * the effect's position, the UI root scale and the UI camera matrices to its material.
 */
using UnityEngine;

[AddComponentMenu("MM/ParticleScale")]
public class ParticleScale : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void OnWillRenderObject()
	{
		// Reciprocals cancel the parent's world scale: a parent at 0.5 gives a local scale of 2,
		// so the world scale stays 1.
		transform.localScale = new Vector3(1/transform.parent.lossyScale.x,1/transform.parent.lossyScale.y,1/transform.parent.lossyScale.z);
		UIRoot root = NGUITools.GetRoot(gameObject).GetComponent<UIRoot>();
		if (root == null)
			return ;
		Camera cam = root.GetComponentInChildren<Camera>();
	
        GetComponent<ParticleSystem>().renderer.material.SetVector("_Center",transform.position);
        GetComponent<ParticleSystem>().renderer.material.SetVector("_Scaling",root.transform.localScale);
        GetComponent<ParticleSystem>().renderer.material.SetMatrix("_Camera",cam.worldToCameraMatrix);
        GetComponent<ParticleSystem>().renderer.material.SetMatrix("_CameraInv",cam.worldToCameraMatrix.inverse);
	}
}
