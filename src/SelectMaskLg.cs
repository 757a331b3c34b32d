/*
 * Drives skill targeting on a grid of selectable blocks: pressing, dragging over or dropping onto
 * a block previews an area shape centred on it, and releasing casts the ready skill at that area.
 * SelectTarget fills the shared AreaSelectEnemy list from Room's visible enemies and moves Room's
 * selection frames onto the matching blocks. CastSkill then checks that list before handing the
 * centre position to the skill. Drag state is static, so a drag started on one block makes every
 * instance's Update run its hover test. After a successful cast, Update waits just over two
 * seconds and then destroys the objects in selFx.
 */
using UnityEngine;
using System.Collections.Generic;

public class SelectMaskLg : MonoBehaviour
{
	/// <summary>
	/// Shared by every instance. It is set while a drag is in progress and cleared by a press, a
	/// drop or a hover release, so Update on every block knows to test hovering.
	/// </summary>
	private static bool IsDrag = false;
	/// <summary>
	/// Set when a drag ends in a drop. OnPress(false) treats a release as a plain tap only when
	/// neither this flag nor IsDrag is set.
	/// </summary>
	private static bool IsDrop = false;
	/// <summary>
	/// Target shape passed to SelectTarget on press and on hover; its value picks one case of the
	/// switch there.
	/// </summary>
	public BaseEquip.TARGETTYPE  	casttype;			//选择类型
	public  int   	AreaRange = 0;
	/// <summary>
	/// Objects destroyed by RemoveSelectFx. Each instance's Start replaces it with a new empty
	/// list.
	/// </summary>
	public static List<GameObject>  selFx;
	/// <summary>
	/// Enemies inside the current shape. Each SelectTarget call clears and refills it, and
	/// CastSkill refuses to cast while it is empty.
	/// </summary>
	public static List<GameObject>	AreaSelectEnemy = new List<GameObject>();
	/// <summary>
	/// After Start runs, this refers to the most recently started block.
	/// </summary>
	public static SelectMaskLg lg = new SelectMaskLg();
	private bool mSticky;
	/// <summary>
	/// True while the pointer stays inside this block's hover box during a drag, so SelectTarget
	/// runs once on entry rather than every frame. It is cleared when the pointer leaves.
	/// </summary>
	private bool isHOver;
	
	// Use this for initialization
	void Start()
	{
		IsDrag = IsDrop = false;

		selFx = new List<GameObject>();
		lg = this;
	}
	
	// Update is called once per frame

	float delayCastskill = 0;
	/// <summary>
	/// A nonzero delayCastskill holds the Time.time of the last successful cast. Once more than two
	/// seconds have passed it resets to zero and clears selFx. Example: a cast at 10.0 is cleaned
	/// up on the first frame after 12.0.
	/// </summary>
	void Update()
	{
		if(delayCastskill != 0)
		{
			if(Time.time - delayCastskill > 2)
			{
				delayCastskill = 0;
				RemoveSelectFx();
			}
		}

		
	   // Hover tracking runs only while dragging in skill mode. The box spans ±0.1152 on x and
	   // ±0.108 on y around this block's world position, and the bounds are strict, so a pointer
	   // exactly on an edge counts as outside.
	   if(IsDrag && Room.Instance().SkillMode)
	   {
			//查找目标是否有变化
			Vector3 CurPos =  MyInput.Getpositon();
			float  XSpace = 0.1152f;
			float  YSpace = 0.108f;
	
		      // On entry into the box, preview the shape centred here; the flag stops repeated
		      // selection until the pointer leaves.
		      if(!isHOver)
			   {
				   if(CurPos.x  < this.transform.position.x + XSpace)
				   {
					   if(CurPos.x  > this.transform.position.x - XSpace)
					   {
						  if(CurPos.y  < this.transform.position.y + YSpace)
						   {
							  if(CurPos.y  > this.transform.position.y - YSpace)
							   {
								 
								     	SelectTarget(casttype,null,true);
									    isHOver = true; 
								  
							   }
						   }
					   }
				   }
			   }
			   else
			   {

				   // Failing any one bound clears the flag, so the next entry selects targets
				   // again.
				   if(CurPos.x  < this.transform.position.x + XSpace)
				   {
					   if(CurPos.x  > this.transform.position.x - XSpace)
					   {
						  if(CurPos.y  < this.transform.position.y + YSpace)
						   {
							  if(CurPos.y  > this.transform.position.y - YSpace)
							   {
								  
							   }
							   else
							  { 
								    isHOver = false;
							   }
						   }
						   else
						  {
							    isHOver = false;
						  }
					   }
					   else
					  {
						    isHOver = false;
					  }
				   }
				   else
				  {
					    isHOver = false;
				  }
			   }

	   }
	}
	
	/// <summary>
	/// Any drag motion marks a drag in progress and cancels an earlier drop.
	/// </summary>
	void OnDrag(Vector2 delta)
	{
		IsDrop = false;
		IsDrag = true;
	}

	/// <summary>
	/// Ends the drag by flipping the static flags to dropped. A non-null object casts from this
	/// block, while a null one only logs.
	/// </summary>
	void OnDrop(GameObject obj)
	{
		IsDrop = true;
		IsDrag = false;

		if(obj != null)
		{
			CastSkill();
		}
		else
		{
			Debug.Log("NO DROP OBJ");
		}
	}



	/// <summary>
	/// A press previews the shape centred on this block. On release, a block the drag ended over
	/// casts and clears the drag flag. Otherwise the block casts only when no drag or drop happened
	/// since the press, which is a plain tap.
	/// </summary>
	void OnPress(bool IsPress)
	{
		if(IsPress)
		{
			IsDrag = IsDrop = false;
			SelectTarget(casttype,null,true);
		}
		else
		{
			if(isHOver)
			{
                IsDrag = false;
				CastSkill();
			}
			else
			{
				if(!IsDrag & !IsDrop)
				{
					CastSkill();
				}

			}
		}
	}

 
	/// <summary>
	/// Returns true only in skill mode outside battle, with a ready skill that carries a Skill
	/// component and at least one enemy in AreaSelectEnemy. On success it starts the two-second
	/// cleanup timer and gives the skill this block's local position as the effect centre. An empty
	/// selection shows error 9083 and hides every selection frame.
	/// </summary>
	public bool CastSkill()
	{
		if(Room.Instance().SkillMode && !Room.Instance().IsInBattle)
		{
			if(SkillManager.Instance().ReadySkill == null)
			{
				return false;
			}
			Skill skill  = SkillManager.Instance().ReadySkill.GetComponent<Skill>();
			if(skill == null)
			{ return false;}

				if(AreaSelectEnemy.Count != 0)
				{
					delayCastskill = Time.time;
					skill.RecoverSelectSymbol();
                    skill.CastingFxCenterPos = this.transform.localPosition;
					return true;
				}
				else
				{
					UIShowMsgError.Instance.OnShowErrorInfo(9083u);
					DisAbleSelectFx();
				    return false;
				}
		}
		return false;
	}

	/// <summary>
	/// Removes null entries from AreaSelectEnemy one per call. After a removal it recurses to
	/// rescan from the start, then breaks out before the current enumerator advances over the
	/// changed list.
	/// </summary>
	public void FreshTarget()
	{
		foreach(GameObject obj in AreaSelectEnemy)
		{
			if(obj == null)
			{
				AreaSelectEnemy.Remove(obj);
				FreshTarget();
				break;
			}
		}

	}

	/// <summary>
	/// Curtarget, when given, replaces this block as the centre for matching. Each case runs two
	/// passes. First, enemies in Room.VisibleEnemy whose local position fits the shape go into
	/// AreaSelectEnemy. Then blocks in Room.SelectBolck that fit get a frame from Room.selectFx,
	/// reparented onto them at z -100 and shown according to showFrame. Frames for blocks that
	/// don't fit are parked at (4000,4000,100) if active.
	/// </summary>
	public void SelectTarget(BaseEquip.TARGETTYPE type,GameObject Curtarget,bool showFrame)
	{
		// Records this block in Room as the one whose selection is current.
		Room.Instance().SkSlBlock = this;

		AreaSelectEnemy.Clear();

		Vector3 CenPos = this.transform.localPosition;//获得中心位置
		if(Curtarget != null)
		{
			CenPos = Curtarget.transform.localPosition;
		}

		// These are used as one-cell offsets: a tolerance of one spacing reaches the adjacent
		// column or row when cells sit 128 and 120 apart.
		int XSpace = 128;
		int YSpace = 120;
		// Index into Room.selectFx. In some cases it advances only when a frame is placed, so
		// frames are taken from the start of the list. In the others it advances for every block,
		// pairing frame i with block i, which needs selectFx to hold at least as many frames as
		// SelectBolck has blocks.
		int Count = 0;
	    switch(type)
		{
            // Single-cell shapes: only an enemy or block at exactly the centre position matches.
            case BaseEquip.TARGETTYPE.目标与上下格:
            case BaseEquip.TARGETTYPE.目标与兵阵:
		    case BaseEquip.TARGETTYPE.兵阵随机目标:
		    case BaseEquip.TARGETTYPE.单人:
	               foreach(GameObject  obj in Room.Instance().VisibleEnemy)
				    {
						  if(obj == null)
						  {
							 continue;
						  }   
	                       if(obj.transform.localPosition.x == CenPos.x)
						   {
						        if(obj.transform.localPosition.y == CenPos.y)
								{
							       AreaSelectEnemy.Add(obj);
								}
						   }
				     }

					foreach(GameObject  obj in Room.Instance().SelectBolck)
					{
						if(obj.transform.localPosition.x == CenPos.x)
						{
							if(obj.transform.localPosition.y == CenPos.y)
							{
								GameObject	fx = Room.Instance().selectFx[Count];
								fx.transform.parent = obj.transform ;
								fx.transform.localPosition = new Vector3(0,0,-100);
								fx.SetActive(showFrame);
								Count ++;
							}
						}
					}

			break;
		    // Whole row sharing the centre's y. Enemies are compared against CenPos and frames
		    // against this block's own position. Count moves only on a match, so a block that
		    // doesn't match looks at the next unused frame.
		    case BaseEquip.TARGETTYPE.横排格子:
	              foreach(GameObject  obj in Room.Instance().VisibleEnemy)
				  {
					  if(obj == null)
					  {
						  continue;
					  }   
	               if(obj.transform.localPosition.y == CenPos.y)
						   {
								AreaSelectEnemy.Add(obj);
						   }
				     }
					foreach(GameObject  obj in Room.Instance().SelectBolck)
					{
						  GameObject	fx = Room.Instance().selectFx[Count];
						  if(obj.transform.localPosition.y == this.transform.localPosition.y )
						   {
							    fx.transform.parent = obj.transform;
								fx.transform.localPosition = new Vector3(0,0,-100);
								fx.SetActive(showFrame);
								Count ++;
						   }
						  else if(fx.activeInHierarchy)
						  {
							    fx.transform.localPosition = new Vector3(4000,4000,100);
						  }
					}
			    break;
		   // Whole column sharing the centre's x, with the same split: CenPos for enemies, this
		   // block for frames.
		   case BaseEquip.TARGETTYPE.竖排格子:
	               foreach(GameObject  obj in Room.Instance().VisibleEnemy)
				  {
					  if(obj == null)
					  {
						  continue;
					  }   
	               if(obj.transform.localPosition.x == CenPos.x)
						   {
								AreaSelectEnemy.Add(obj);
						   }
				     }
					foreach(GameObject  obj in Room.Instance().SelectBolck)
					{
						  GameObject	fx = Room.Instance().selectFx[Count];
						  if(obj.transform.localPosition.x == this.transform.localPosition.x )
						   {
							    fx.transform.parent = obj.transform;
								fx.transform.localPosition = new Vector3(0,0,-100);
								fx.SetActive(showFrame);
								Count ++;
						   }
						  else if(fx.activeInHierarchy)
						  {
							    fx.transform.localPosition = new Vector3(4000,4000,100);
						  }
					}
			    break;
			 // Three columns, any row, where |dx| <= 128. Example with centre x 0: x values -128,
			 // 0 and 128 match, while 256 does not.
			 case BaseEquip.TARGETTYPE.竖3排格子:
	            foreach(GameObject  obj in Room.Instance().VisibleEnemy)
				  {
					  if(obj == null)
					  {
						  continue;
					  }   
	               if(System.Math.Abs(obj.transform.localPosition.x - CenPos.x) <= XSpace)
						   {
								AreaSelectEnemy.Add(obj);
						   }
				     }
					foreach(GameObject  obj in Room.Instance().SelectBolck)
					{
						  GameObject	fx = Room.Instance().selectFx[Count];
						  if(System.Math.Abs(obj.transform.localPosition.x - CenPos.x) <= XSpace)
						   {
							    fx.transform.parent = obj.transform;
								fx.transform.localPosition = new Vector3(0,0,-100);
								fx.SetActive(showFrame);
						   }
						  else if(fx.activeInHierarchy)
						  {
							    fx.transform.localPosition = new Vector3(4000,4000,100);
						  }
						  Count ++;
					}
			    break;
			// Full row plus full column through the centre.
			case BaseEquip.TARGETTYPE.十字型格子:
	            foreach(GameObject  obj in Room.Instance().VisibleEnemy)
				  {
					  if(obj == null)
					  {
						  continue;
					  }   
	               if(obj.transform.localPosition.x == CenPos.x || obj.transform.localPosition.y == CenPos.y )
						   {
								AreaSelectEnemy.Add(obj);
						   }
				     }
					foreach(GameObject  obj in Room.Instance().SelectBolck)
					{
						  GameObject	fx = Room.Instance().selectFx[Count];
						  if(obj.transform.localPosition.x == this.transform.localPosition.x || obj.transform.localPosition.y == this.transform.localPosition.y )
						   {
							    fx.transform.parent = obj.transform;
								fx.transform.localPosition = new Vector3(0,0,-100);
								fx.SetActive(showFrame);
						   }
						  else if(fx.activeInHierarchy)
						  {
							    fx.transform.localPosition = new Vector3(4000,4000,100);
						  }
						  Count ++;
					}
			   break;
			   // Inclusive 3×3 box. With centre (0,0), (128,-120) matches and (256,0) does not.
			   // The frame test is centred on this block rather than on CenPos.
			   case BaseEquip.TARGETTYPE.九宫格:
	               foreach(GameObject  obj in Room.Instance().VisibleEnemy)
				   {
					  if(obj == null)
					  {
						  continue;
					  } 
	                      if(obj.transform.localPosition.x <= CenPos.x + XSpace && obj.transform.localPosition.y <= CenPos.y + YSpace )
						   {
							    if(obj.transform.localPosition.x >= CenPos.x - XSpace && obj.transform.localPosition.y >= CenPos.y - YSpace)
						          {
							           AreaSelectEnemy.Add(obj);
								  }
						   }
				     }
					foreach(GameObject  obj in Room.Instance().SelectBolck)
					{
						  GameObject	fx = Room.Instance().selectFx[Count];
						  if(obj.transform.localPosition.x <= this.transform.localPosition.x + XSpace && obj.transform.localPosition.y <= this.transform.localPosition.y + YSpace)
						   {
							    if(obj.transform.localPosition.x >= this.transform.localPosition.x - XSpace && obj.transform.localPosition.y >= this.transform.localPosition.y - YSpace)
						          {
							           fx.transform.parent = obj.transform;
								       fx.transform.localPosition = new Vector3(0,0,-100);
								       fx.SetActive(showFrame);
								  }
								  else if(fx.activeInHierarchy)
								  {
									   fx.transform.localPosition = new Vector3(4000,4000,100);
								  }
						   }
						  else if(fx.activeInHierarchy)
						  {
							    fx.transform.localPosition = new Vector3(4000,4000,100);
						  }
						  Count ++;
					}
				break;
				// Box cells with y >= the centre's y: the centre row and the row above, six cells.
				// With centre (0,0), (0,120) matches and (0,-120) does not.
				case BaseEquip.TARGETTYPE.目标六格:
					  // This loop and the following patterns skip null entries in
					  // VisibleEnemy.
					  foreach(GameObject  obj in Room.Instance().VisibleEnemy)
					  {
						  if(obj == null)
						  {
							  continue;
						  }
						  if(obj.transform.localPosition.x <= CenPos.x + XSpace && obj.transform.localPosition.y <= CenPos.y + YSpace )
						   {
							    if(obj.transform.localPosition.x >= CenPos.x - XSpace && obj.transform.localPosition.y >= CenPos.y - YSpace)
						         {
							        if(obj.transform.localPosition.y >= CenPos.y)
									 {
							           AreaSelectEnemy.Add(obj);
									 }
								 }
						   }
					   }
					foreach(GameObject  obj in Room.Instance().SelectBolck)
					{
						GameObject	fx = Room.Instance().selectFx[Count];
						if(obj.transform.localPosition.x <= CenPos.x + XSpace && obj.transform.localPosition.y <= CenPos.y + YSpace)
						{
							if(obj.transform.localPosition.x >= CenPos.x - XSpace && obj.transform.localPosition.y >= CenPos.y - YSpace)
						    {
								if (obj.transform.localPosition.y >= CenPos.y)
								{
							        fx.transform.parent = obj.transform;
								    fx.transform.localPosition = new Vector3(0,0,-100);
								    fx.SetActive(showFrame);
								}
								else if(fx.activeInHierarchy)
								{
									fx.transform.localPosition = new Vector3(4000,4000,100);
								}
								// Blocks inside the box advance Count here and skip the shared
								// parking below, so both paths advance it once per block.
								Count ++;
								continue;
						    }
						   
						}
						if(fx.activeInHierarchy)
						{
							fx.transform.localPosition = new Vector3(4000,4000,100);
						}
						Count ++;
					}
				break;
				// Centre plus the four diagonal corners: a box cell that shares only the row or
				// only the column with the centre is skipped. With centre (0,0), (128,0) is
				// skipped, while (128,120) and (0,0) match.
				case BaseEquip.TARGETTYPE.小交叉:
						foreach(GameObject  obj in Room.Instance().VisibleEnemy)
					   {
						   if(obj == null)
						   {
							   continue;
						   }
						   if(obj.transform.localPosition.x <= CenPos.x + XSpace && obj.transform.localPosition.y <= CenPos.y + YSpace )
						   {
							    if(obj.transform.localPosition.x >= CenPos.x - XSpace && obj.transform.localPosition.y >= CenPos.y - YSpace)
						        {
									if(obj.transform.localPosition.y == CenPos.y)
									{
										if(obj.transform.localPosition.x != CenPos.x)
										{
											continue;
										}
									}
									if(obj.transform.localPosition.x == CenPos.x)
									{
										if(obj.transform.localPosition.y != CenPos.y)
										{
											continue;
										}
									}
									AreaSelectEnemy.Add(obj);
								}
						   }
					   }
					foreach(GameObject  obj in Room.Instance().SelectBolck)
					{
						GameObject	fx = Room.Instance().selectFx[Count];
						if(obj.transform.localPosition.x <= this.transform.localPosition.x + XSpace && obj.transform.localPosition.y <= this.transform.localPosition.y + YSpace)
						{
							if(obj.transform.localPosition.x >= this.transform.localPosition.x - XSpace && obj.transform.localPosition.y >= this.transform.localPosition.y - YSpace)
						    {
								// Same test as the enemy pass, written as one expression: a cell
								// on the centre's row must also be on its column, and the reverse.
								if((obj.transform.localPosition.y == CenPos.y || obj.transform.localPosition.x != CenPos.x) && (obj.transform.localPosition.x == CenPos.x || obj.transform.localPosition.y != CenPos.y))
								{
									fx.transform.parent = obj.transform;
								    fx.transform.localPosition = new Vector3(0,0,-100);
								    fx.SetActive(showFrame);
								}
								else if(fx.activeInHierarchy)
								{
									fx.transform.localPosition = new Vector3(4000,4000,100);
								}
								Count ++;
								continue;
						    }
						   
						}
						if(fx.activeInHierarchy)
						{
							fx.transform.localPosition = new Vector3(4000,4000,100);
						}
						Count ++;
					}
				break;
				// Box minus the cells directly above and below the centre, leaving both side
				// columns and the centre: seven cells. Each box enemy is added first, then removed
				// again if it sits above or below the centre.
				case BaseEquip.TARGETTYPE.H形:
					foreach(GameObject  obj in Room.Instance().VisibleEnemy)
					{
						if(obj == null)
						{
							continue;
						}
						if(obj.transform.localPosition.x <= CenPos.x + XSpace && obj.transform.localPosition.y <= CenPos.y + YSpace )
						{
							if(obj.transform.localPosition.x >= CenPos.x - XSpace && obj.transform.localPosition.y >= CenPos.y - YSpace)
						    {
								AreaSelectEnemy.Add(obj);
								if(obj.transform.localPosition.x == CenPos.x)
								{
									if(obj.transform.localPosition.y != CenPos.y)
									{
										AreaSelectEnemy.Remove(obj);
									}
								}
							
							}
					   }
					}
					foreach(GameObject  obj in Room.Instance().SelectBolck)
					{
						GameObject	fx = Room.Instance().selectFx[Count];
						if(obj.transform.localPosition.x <= this.transform.localPosition.x + XSpace && obj.transform.localPosition.y <= this.transform.localPosition.y + YSpace)
						{
							if(obj.transform.localPosition.x >= this.transform.localPosition.x - XSpace && obj.transform.localPosition.y >= this.transform.localPosition.y - YSpace)
						    {
								if(obj.transform.localPosition.y == this.transform.localPosition.y || obj.transform.localPosition.x != this.transform.localPosition.x )
								{
									fx.transform.parent = obj.transform;
								    fx.transform.localPosition = new Vector3(0,0,-100);
								    fx.SetActive(showFrame);
								}
								else if(fx.activeInHierarchy)
								{
									fx.transform.localPosition = new Vector3(4000,4000,100);
								}

								Count ++;
								continue;
						    }
						   
						}
						if(fx.activeInHierarchy)
						{
							fx.transform.localPosition = new Vector3(4000,4000,100);
						}
						Count ++;
					}
					break;
				// Box minus the cells left and right of the centre, leaving the top row, the
				// bottom row and the centre: seven cells.
				case BaseEquip.TARGETTYPE.工字形:

					foreach(GameObject  obj in Room.Instance().VisibleEnemy)
					{
						if(obj == null)
						{
							continue;
						}
						if(obj.transform.localPosition.x <= CenPos.x + XSpace && obj.transform.localPosition.y <= CenPos.y + YSpace )
						{
							if(obj.transform.localPosition.x >= CenPos.x - XSpace && obj.transform.localPosition.y >= CenPos.y - YSpace)
						    {
								AreaSelectEnemy.Add(obj);
								if(obj.transform.localPosition.x != CenPos.x)
								{
									if(obj.transform.localPosition.y == CenPos.y)
									{
										AreaSelectEnemy.Remove(obj);
									}
								}
							
							}
					   }
					}
					foreach(GameObject  obj in Room.Instance().SelectBolck)
					{
						GameObject	fx = Room.Instance().selectFx[Count];
						if(obj.transform.localPosition.x <= this.transform.localPosition.x + XSpace && obj.transform.localPosition.y <= this.transform.localPosition.y + YSpace)
						{
							if(obj.transform.localPosition.x >= this.transform.localPosition.x - XSpace && obj.transform.localPosition.y >= this.transform.localPosition.y - YSpace)
						    {
								if(obj.transform.localPosition.y != this.transform.localPosition.y || obj.transform.localPosition.x == this.transform.localPosition.x )
								{
									fx.transform.parent = obj.transform;
								    fx.transform.localPosition = new Vector3(0,0,-100);
								    fx.SetActive(showFrame);
								}
								else if(fx.activeInHierarchy)
								{
									fx.transform.localPosition = new Vector3(4000,4000,100);
								}
								Count ++;
								continue;
						    }
						   
						}
						if(fx.activeInHierarchy)
						{
							fx.transform.localPosition = new Vector3(4000,4000,100);
						}
						Count ++;
					}
				break;
				// Cross of radius one: same column with |dy| < 240, or same row with |dx| < 256.
				// The limits are strict, so with centre (0,0), (0,120) matches and (0,240) does
				// not.
				case BaseEquip.TARGETTYPE.小十字:
					  foreach(GameObject  obj in Room.Instance().VisibleEnemy)
					   {
						   if(obj == null)
						   {
							   continue;
						   }
						   if(obj.transform.localPosition.x == CenPos.x && System.Math.Abs(obj.transform.localPosition.y - CenPos.y) < YSpace * 2 || obj.transform.localPosition.y == CenPos.y && System.Math.Abs(obj.transform.localPosition.x - CenPos.x) < XSpace * 2)
						   {
							    AreaSelectEnemy.Add(obj);
						   }
					   }
					foreach(GameObject  obj in Room.Instance().SelectBolck)
					{
						GameObject	fx = Room.Instance().selectFx[Count];
						if(obj.transform.localPosition.x == CenPos.x && System.Math.Abs(obj.transform.localPosition.y - CenPos.y) < YSpace * 2 || obj.transform.localPosition.y == CenPos.y && System.Math.Abs(obj.transform.localPosition.x - CenPos.x) < XSpace * 2)
						{
								fx.transform.parent = obj.transform;
								fx.transform.localPosition = new Vector3(0,0,-100);
								fx.SetActive(showFrame);
						   
						}
						else if(fx.activeInHierarchy)
						{
							fx.transform.localPosition = new Vector3(4000,4000,100);
						}
						Count ++;
					}
				break;
		}
	}
	
	/// <summary>
	/// Destroys each object in selFx and empties the list; Update calls this two seconds after a
	/// cast.
	/// </summary>
	public void RemoveSelectFx()
	{
		foreach(GameObject obj in selFx)
		{
		   GameObject.Destroy(obj);
		}
		selFx.Clear();
	}

	/// <summary>
	/// Hides every frame in Room.selectFx without moving or reparenting it; used when a cast finds
	/// no enemies.
	/// </summary>
	public void DisAbleSelectFx()
	{
		foreach(GameObject obj in Room.Instance().selectFx) 
		{
			obj.gameObject.SetActive(false);
		}
	}
}
