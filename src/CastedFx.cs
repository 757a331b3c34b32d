/*
 * Holds a casted skill effect together with an equipment type.
 */
using UnityEngine;
using System.Xml.Serialization;

public struct CastedFx
{
	public Skill.FX_CASTED  fx;
	public BaseEquip.TYPE type;
}
