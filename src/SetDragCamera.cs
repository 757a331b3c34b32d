using UnityEngine;

/// <summary>
/// 给UIDragCamera的draggableCamera传递正确的UIDraggableCamera脚本
/// </summary>
public class SetDragCamera : MonoBehaviour
{

	/// <summary>
	/// drag相机在scene的名称
	/// </summary>
	public string Name_DragCamera;
	
	// Use this for initialization
	void Start ()
	{
		// An empty name skips the lookup. A null name would still call Find.
		if(Name_DragCamera != string.Empty)
		{
			// The object found must carry UIDraggableCamera, and this object UIDragCamera.
			GameObject ob = GameObject.Find(Name_DragCamera);
			if(ob != null)
			{
				//通过获取DrapCamera脚本，通过脚本获取UIDraggableCamera脚本给draggableCamera
				GetComponent<UIDragCamera>().draggableCamera = ob.GetComponent<UIDraggableCamera>();
			}	
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
