using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the room's People count on a label and restarts a scale tween on the label's parent
/// whenever the count changes. The static instance is set in Awake.
/// </summary>
public class BattleInfo : MonoBehaviour
{
	
	public UILabel EnemyCount;

    public GameObject StartStarPos;
    public GameObject PerbStar;
	private List<GameObject> Stars;

    private static BattleInfo mInstance;

    void Awake ()
    {
        mInstance = this;
    }

    public static BattleInfo Instance()
    {
        return mInstance;
    }

    public static int StarInterval
    {
        get;
        set;
    }

	void Start ()
	{
		Stars = new List<GameObject> ();

		if (Assign.Instance ().CurStagte.stage == null) {
			return;
		}

        // Set only when a stage exists; otherwise StarInterval keeps its previous value.
        StarInterval = 44;
	}
	
	
	/// <summary>
	/// 只要房间的人数变化就在数字上弹跳
	/// </summary>
	void Update ()
	{
		if (EnemyCount != null) {
			if (Room.Instance ().People != null) {
				string CurSoulCount = Room.Instance ().People.Count.ToString ();

				if (EnemyCount.text != CurSoulCount) {
					EnemyCount.text = CurSoulCount;
					TweenScale twS = EnemyCount.transform.parent.GetComponent<TweenScale> ();
					twS.enabled = true;
					twS.Reset ();
				}
			}
		}
	}

    public void UpdateStars(List<byte> LevelMark)
    {
    }
}
