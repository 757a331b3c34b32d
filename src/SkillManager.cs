using UnityEngine;
using System.Collections.Generic;

public class SkillManager : MonoBehaviour {
	private static SkillManager m_Instance = new SkillManager();
	public GameObject ReadySkill = null;		//待释放的当前技能
	public List<Skill> Skill_List = new List<Skill>();
	public bool IsReady = false;
	public static SkillManager Instance()
	{
		// The instance is created once in the static initializer, not taken from a scene object,
		// so every caller shares this single reference.
		return m_Instance;
	}
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
