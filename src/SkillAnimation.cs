/*
 * Plays a timed set of effect prefabs. Each frame, Update advances the effect's lifetime and
 * spawns each Unit once its Start time is reached, under the given parent or this object. It then
 * marks the whole effect finished when every unit has started and its spawned instance is gone.
 * Create must be called before the first Update for the parent to apply. IsOver reports
 * completion; for example, a unit with Start 0.5 and Duration 2 spawns at 0.5 seconds and ends
 * about 2 seconds later.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SkillAnimation : MonoBehaviour
{
	[Serializable]
	public class Unit
	{
		public float Start;
		public GameObject UnitObject;
		public bool ToSelf;
		public float Duration = 2.0f;
		/// <summary>
		/// This counts seconds since the unit was spawned. Once it is non-zero, the unit is never
		/// spawned again, even after its instance is destroyed.
		/// </summary>
		public float CurLifeTime;
		
		public GameObject InstanceObject;
	}
	/// <summary>
	/// Once set, this stays true, and Update stops checking the units.
	/// </summary>
	protected bool m_bAllDead = false;
	protected float m_fLifeTime = 0;
	protected bool m_bIsSelf = true;
	protected GameObject m_goParent;
	public List<Unit> Units = new List<Unit>();
	public float TotalDuration = 1;
	
	public void Create(bool bIsSelf, GameObject parent)
	{
		m_bIsSelf = bIsSelf;
		m_goParent = parent;
	}
	
	void Start()
	{
	}
	
	void Update()
	{	
		m_fLifeTime += Time.deltaTime;
		
		if(m_bAllDead==false)
		{
			bool bAllUnitDead = true;
			
			foreach (Unit unit in Units)
			{
				if(unit.Start <= m_fLifeTime && unit.UnitObject!=null)
				{
					// A destroyed instance compares equal to null, so CurLifeTime is what stops a
					// respawn.
					if ( unit.InstanceObject==null && unit.CurLifeTime==0 )
					{
						unit.InstanceObject = (GameObject)GameObject.Instantiate(unit.UnitObject);
						if(m_goParent!=null)
						{
							unit.InstanceObject.transform.parent = m_goParent.transform;
						}
						else
						{
							unit.InstanceObject.transform.parent = transform;
						}
						unit.InstanceObject.transform.localPosition = new Vector3(0,0,-10);
						unit.InstanceObject.transform.localScale = new Vector3(1,1,1);

                        if (unit.Duration > 0)
                        {
                            // A Duration of zero or less leaves the instance alive, so the effect
                            // never reports as over.
                            GameObject.DestroyObject(unit.InstanceObject, unit.Duration);
                        }
					}
					unit.CurLifeTime += Time.deltaTime;
				}
				
				// A unit with no prefab counts as finished once its start time passes.
				if(unit.Start > m_fLifeTime || unit.InstanceObject !=null)
				{
					bAllUnitDead = false;
				}					
			}
			if(bAllUnitDead==true)
			{
				m_bAllDead = true;
			}
		}
	}
	
	public bool IsOver()
	{
		return m_bAllDead;
	}

	public float GetTotalDuration()
	{
		return TotalDuration;
	}
}
