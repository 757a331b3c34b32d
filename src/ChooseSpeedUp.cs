/*
 * Clicking this object shows the Grid_Meizi list, which Start finds once by name under
 * Panel_MEIZI.
 */
using UnityEngine;

public class ChooseSpeedUp : MonoBehaviour
{
	GameObject	Dlg_List;
	
	void Start()
	{
		GameObject Panel_MEIZI = GameObject.Find("Panel_MEIZI");
		if (Panel_MEIZI != null)
			Dlg_List = Panel_MEIZI.transform.FindChild("Grid_Meizi").gameObject;
	}
	
	void Update()
	{	
	}
	
	void OnClick()
	{
		Dlg_List.SetActive(true);
	}
}
