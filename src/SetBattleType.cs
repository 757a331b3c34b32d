using UnityEngine;

/// <summary>
/// 设置战斗类型，如解谜，战斗
/// </summary>
public class SetBattleType : MonoBehaviour
{
	/// <summary>
	/// Set in the inspector and written to Assign both on start and on click.
	/// </summary>
	public BaseStage.BATTLE_TYPE battleType;

	// Use this for initialization
	void Start ()
	{
		Assign.Instance().Battletype = battleType;
	}
	
	// Update is called once per frame
	void Update ()
	{	
	}
	
	void OnClick ()
	{
		// Clicking again restores this type if another control has changed it.
		Assign.Instance().Battletype = battleType;
	}

}
