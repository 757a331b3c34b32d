/*
 * Every frame, the recruitment total from the main Mansion statistics is copied into a label. The
 * total is looked up in totalDatas, using the recruit enum value cast to uint as the key.
 */
using UnityEngine;


[AddComponentMenu("MM/ShareUI/StatisticsData")]
public class UIStatisticsData : MonoBehaviour
{
    public UILabel LbRecruitNum;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        UpdateUI();
    }

    private void UpdateUI()
    {
        StatisticsData statDatas = Mansion.Main.Statistics;

        if (LbRecruitNum != null) {
            LbRecruitNum.text = statDatas.totalDatas[(uint)StatisticsData.INFO_TYPE.招募].ToString();
        }
    }
}
