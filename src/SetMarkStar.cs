/*
 * Shows one of six mark states by switching between eight sprites. SetMark records the state,
 * hides every assigned sprite, then shows the one for that state, skipping any that are
 * unassigned. Current and Empty use their PVE sprite in PVE battles when it is assigned, and fall
 * back to the normal variant otherwise.
 */
using UnityEngine;

public class SetMarkStar : MonoBehaviour 
{

	public UISprite Current;
	public UISprite GoodMark;
	public UISprite MiddleMark;
	public UISprite PoorMark;
	public UISprite EmptyMark;
	public UISprite CurrentNormal;
	public UISprite EmptyNormal;
	public UISprite OverNormal;

	public enum MarkType
	{
		Empty = 0,
		Current = 1,
		Good = 2,
		Middle = 3,
		Poor = 4,
		Over = 5,
	}

	/// <summary>
	/// Start sets this to Empty without touching the sprites, so the display changes only when
	/// SetMark is called.
	/// </summary>
	private MarkType mark;
	// Use this for initialization
	void Start()
	{
		mark = MarkType.Empty;
	}

	// Update is called once per frame
	void Update () 
	{
		
	}

	/// <summary>
	/// Current also counts as empty; only a graded mark or Over makes this false.
	/// </summary>
	public bool IsEmpty()
	{
		return mark == MarkType.Empty || mark == MarkType.Current;
	}

	public void SetMark(MarkType type)
	{
		mark = type;

		// Everything is hidden first, so at most one sprite stays visible after the switch.
		if(Current != null)
		{
			Current.gameObject.SetActive(false);
		}

		if(GoodMark != null)
		{
			GoodMark.gameObject.SetActive(false); 
		}

		if(MiddleMark != null)
		{
			MiddleMark.gameObject.SetActive(false);
		}

		if(PoorMark != null)
		{
			PoorMark.gameObject.SetActive(false);
		}

		if(EmptyMark != null)
		{
			EmptyMark.gameObject.SetActive(false);
		}

		if(CurrentNormal != null)
		{
			CurrentNormal.gameObject.SetActive(false);
		}
		
		if(EmptyNormal != null)
		{
			EmptyNormal.gameObject.SetActive(false);
		}

		if(OverNormal != null)
		{
			OverNormal.gameObject.SetActive(false);
		}

		switch (type)
		{
		case MarkType.Current:
			if(Current != null && Assign.Instance().Battletype == BaseStage.BATTLE_TYPE.PVE)
			{
				Current.gameObject.SetActive(true);
			}
			else if(CurrentNormal != null)
			{
				CurrentNormal.gameObject.SetActive(true);;
			}
			break;
		case MarkType.Empty:
			if(EmptyMark != null && Assign.Instance().Battletype == BaseStage.BATTLE_TYPE.PVE )
			{
				EmptyMark.gameObject.SetActive(true);
			}
			else if(EmptyNormal != null)
			{
				EmptyNormal.gameObject.SetActive(true);;
			}
			break;
		
		case MarkType.Good:
			if(GoodMark != null)
			{
				GoodMark.gameObject.SetActive(true);
			}
			break;

		case MarkType.Middle:
			if(MiddleMark != null)
			{
				MiddleMark.gameObject.SetActive(true);
			}
			break;

		case MarkType.Poor:
			if(PoorMark != null)
			{
				PoorMark.gameObject.SetActive(true);
			}
			break;

		// Over has a single sprite and no PVE variant.
		case MarkType.Over:
			if(OverNormal != null)
			{
				OverNormal.gameObject.SetActive(true);
			}
			break;
		}
	}
}
