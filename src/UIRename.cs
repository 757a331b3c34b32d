/*
 * Lets the player rename a character. Start hides the panel when the character already has a
 * byName. OnClick and OnSubmit hide or lock the controls and store this instance in sCurUIRename,
 * and OnSubmit also sends the new name to CharacterMsg. The static Reset and Rename act on that
 * stored instance, so one of those handlers must have run before either is called.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("MM/ShareUI/Rename")]
public class UIRename : MonoBehaviour
{
	public UICharacter UIChar;
	public UILabel LbNewName;
	public UIInput IptName;
	public GameObject BtnRename;
	
	static UIRename sCurUIRename = null;
	
	void Start ()
	{
		if (UIChar != null 
			&& UIChar.InstChar != null 
			&& !UIChar.InstChar.byName.Equals(string.Empty))
		{
			if (BtnRename != null)
			{
				BtnRename.SetActive(false);
			}
			
			gameObject.SetActive(false);
		}
	}
	
	void Update ()
	{
	}
	
	void OnClick()
	{
		if (UIChar == null || UIChar.InstChar == null)
		{
			return;
		}
		
		if (LbNewName == null || LbNewName.text.Equals(string.Empty))
		{
			return;
		}
		
		if (BtnRename != null)
		{
			BtnRename.SetActive(false);
		}
		
		sCurUIRename = this;
	}
	
	void OnSubmit()
	{
		if (UIChar == null || UIChar.InstChar == null)
		{
			return;
		}
		
		if (LbNewName == null || LbNewName.text.Equals(string.Empty))
		{
			return;
		}
		
		if (IptName != null)
		{
			IptName.enabled = false;
		}
		
		sCurUIRename = this;
		
		// The last character of the label text is dropped before sending. The empty check above
		// keeps Length - 1 from going negative.
		CharacterMsg.Instance().SubmitRenameServant(UIChar.InstChar.name, LbNewName.text.Remove(LbNewName.text.Length - 1));
	}
	
	public static void Reset()
	{
		if (sCurUIRename.IptName != null)
		{
			sCurUIRename.IptName.enabled = true;
		}
		
		if (sCurUIRename.BtnRename != null)
		{
			sCurUIRename.BtnRename.SetActive(true);
		}
	}
	
	public static void Rename()
	{
		sCurUIRename.gameObject.SetActive(false);
	}
}
