/*
 * Fills a grid with one UIAchievement row per entry in the shared achievement list. The list is
 * requested from the server in Start if it is not loaded yet. Update polls until the data arrives
 * and builds the rows. A static Instance lets other code trigger the reward effect on the row of a
 * given type.
 */
using UnityEngine;

[AddComponentMenu("MM/ShareUI/AchievementList")]
public class UIAchievementList : MonoBehaviour
{
    public UIGrid Grid;
    public UIAchievement PrefabAchievement;

    public static UIAchievementList Instance;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    // Use this for initialization
    void Start()
    {
        if (Mansion.Main.AchievementList == null)
        {
            CommunicationMsg.Instance().SubmitGetAchievementList();
        }
    }

    // Update is called once per frame
    void Update()
    {
        UpdateAchievement();
    }

    void UpdateAchievement()
    {
        if (Grid == null)
        {
            return;
        }
        if (Mansion.Main.AchievementList == null)
        {
            return;
        }
        // Rows are built only while the grid is empty, so this runs once after the data arrives.
        // After that, each row refreshes itself from its InstData.
        if (Grid.transform.childCount != 0)
        {
            return;
        }

        int index = 0;
        foreach (AchievementInfo.AchievementInst inst in Mansion.Main.AchievementList.achievementList)
        {
            // Entries without an achievement get no row and do not use up an index.
            if (inst.achievement == null)
            {
                continue;
            }

            GameObject obj = Instantiate(PrefabAchievement.gameObject) as GameObject;
            // The name starts with a running index so that the sorted grid keeps the server order.
            // Example: the third entry, of type 声名鹊起, is named "0000000003_声名鹊起".
            obj.name = (++index).ToString("D10") + "_" + inst.type.ToString();
            obj.transform.parent = Grid.transform;
            obj.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            obj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

            UIAchievement ach = obj.GetComponent<UIAchievement>();
            if (ach != null)
            {
                ach.InstData = inst;
            }

        }

        // The sorted grid orders children by name. The ten-digit zero padding makes text order
        // match numeric order; otherwise "10" would sort before "9".
        Grid.sorted = true;
        Grid.Reposition();
    }

    public void ShowGetRewardFx(AchievementInfo.ACHIEVEMENT_TYPE type)
    {
        if (Grid == null)
        {
            return;
        }

        UIAchievement[] achs = Grid.GetComponentsInChildren<UIAchievement>();
        foreach (UIAchievement ach in achs)
        {
            // Every row whose type matches plays the effect.
            if (ach.InstData != null && ach.InstData.type == type)
            {
                ach.ShowFx();
            }
        }
    }
}
