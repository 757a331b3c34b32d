/*
 * Represents one equipment cell on the develop screen and counts how many copies of that item the
 * player has picked. Select adds one copy only if UIHeroDevelop accepts it, and never past the
 * owned count. Cancel removes one copy and then notifies the screen. Update copies the count into
 * the label and highlight each frame, and zeroes it whenever the screen's selection is empty.
 */
using UnityEngine;

[AddComponentMenu("MM/ShareUI/HeroDevelopGrid")]
public class UIHeroDevelopGrid : MonoBehaviour
{
	public UIItem	EquipData;
	public GameObject	ObjSelectShow;
	public UILabel	LbSelectCount;

	public int	CurSelectCount{get;set;}

	bool	mHasSelected	= false;

	void Start()
	{
		CurSelectCount	= 0;
	}

	void Update()
	{
		// Reads the static instance every frame, so a develop screen must exist. After a
		// successful develop this clears stale counts.
		if (UIHeroDevelop.Instance.IsSelectNone )
		{
			CurSelectCount	= 0;
		}

		if (LbSelectCount != null)
		{
			LbSelectCount.text = CurSelectCount.ToString();
		}

		if (ObjSelectShow != null)
		{
			if (CurSelectCount > 0)
			{
				if (!ObjSelectShow.activeInHierarchy)
				{
					ObjSelectShow.SetActive(true);
				}
			}
			else
			{
				if (ObjSelectShow.activeInHierarchy)
				{
					ObjSelectShow.SetActive(false);
				}
			}
		}
	}

	private void Select()
	{
		if (EquipData == null || EquipData.baseItem == null)
		{
			return;
		}

		string strValue = string.Empty;
		if (!Mansion.Main.EquipList.TryGetValue(EquipData.baseItem.name, out strValue))
		{
			return;
		}

		// The owned count is stored as a string. int.Parse throws FormatException for anything
		// that is not an integer.
		int numEquip = int.Parse(strValue);
		// 达到拥有的数量
		if (CurSelectCount == numEquip)
		{
			return;
		}

		// The count rises only when the screen accepted the copy, so a refusal at full gauge
		// leaves it unchanged.
		if (UIHeroDevelop.Instance.AddSelectEquip(this))
		{
			CurSelectCount ++;
		}
	}

	private void Cancel()
	{
		if (EquipData == null || EquipData.baseItem == null)
		{
			return;
		}
		
		string strValue = string.Empty;
		if (!Mansion.Main.EquipList.TryGetValue(EquipData.baseItem.name, out strValue))
		{
			return;
		}
		
		int numEquip = int.Parse(strValue);

		if (CurSelectCount == 0)
		{// 已经为0 则不处理
			return;
		}

		// Decrementing before calling RemoveSelectEquip lets the screen see the new count and drop
		// this cell from its set when it reaches 0.
		CurSelectCount --;
		
		if (CurSelectCount <= 0)
		{
			CurSelectCount	= 0;
		}

		UIHeroDevelop.Instance.RemoveSelectEquip(this);
	}
}
