/*
 * Cycles a displayed NPC through the candidates in Obj. Every FlashTime seconds Update moves to
 * the next index and copies that candidate's "Sprite" child atlas, sprite name and effect objects
 * onto this object's child UISprite and NpcLogic. It also assigns character to both NpcLogic
 * components. StopRandom freezes the cycle on the current index and sets character's type from the
 * matching entry of type.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjRandom : MonoBehaviour {

	public List<BaseStage.NPC_TYPE> type;
	public List< GameObject> Obj;
	private float timeNow;
	public float FlashTime;
	private int Resoult;
	private int CountRd;
	private bool Stop;
	private int frameCount;
	private AssignLiving character;
	private void Awake()
	{

	}
	private void Start () {
		timeNow = Time.time;
		CountRd = 0;
		for (int i = 0; i < Obj.Count; i++)
		{
			InitObj(Obj[i]);
		}
		frameCount = 1;
		Stop = false;
		character = new AssignLiving ();
		character.type=BaseStage.NPC_TYPE.轮盘;
	}

	void InitObj(GameObject obj)
	{
		if(obj != null)
		{
			CountRd++;
		}
	}
	// Update is called once per frame
	private void Update () {
		if (!Stop)
		{
			UpdateTime();
		}
	}

	public void StopRandom()
	{
		Stop = true;
		if (Obj [Resoult] != null) {
			character.type =type[Resoult];
				}
		else
		{
			Destroy(this);
		}
	}
	void UpdateTime()
	{
		if (Time.time - timeNow > FlashTime)
		{
			timeNow = Time.time;
			frameCount++;
			UISprite Sp = GetComponentInChildren<UISprite>();



			// frameCount is incremented before this line, so the first pick is 2 % Obj.Count, e.g.
			// 2, 0, 1, 2 for three candidates; Obj must not be empty.
			Resoult = frameCount % (Obj.Count);

			NpcLogic Npc = GetComponentInChildren<NpcLogic>();

			if(Obj[Resoult] != null)
			{
				UISprite Sp2 = Obj[Resoult].transform.FindChild("Sprite").GetComponent<UISprite>();
				if(Sp2 == null)
					return;
				if(Sp.atlas != Sp2.atlas)
				{
					Sp.atlas = Sp2.atlas;
				}
				Sp.spriteName = Sp2.spriteName;
		
                NpcLogic Npc2 = Obj[Resoult].transform.FindChild("Sprite").GetComponent<NpcLogic>();
                Npc2.InstNpc = character;
                // The cell index is saved before the swap and written back after it, so it
                // survives replacing InstNpc.
                Vector2 index = Npc.InstNpc.index;
                Npc.InstNpc = character;
                Npc.InstNpc.index = index;

                Npc.FxObjPick = Npc2.FxObjPick;
                Npc.FxSelf = Npc2.FxSelf;
                Npc.FxFlyTarget = Npc2.FxFlyTarget;
			}else
			{
				Destroy(this);
			}
		}
	}
}
