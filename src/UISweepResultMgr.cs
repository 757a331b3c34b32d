using UnityEngine;

/// <summary>
/// Switches the sweep report between the single view and the ten-run view, and passes each
/// FightReport to its panel.
/// </summary>
[AddComponentMenu("MM/ShareUI/SweepResultMgr")]
public class UISweepResultMgr : MonoBehaviour 
{
    public static UISweepResultMgr Instance;
    // 扫荡成功报告
    public GameObject SweepReportObj;
    // 扫荡1次
    public GameObject SingleSweepObj;
    // 扫荡10次
    public GameObject TenSweepsObj;

    public UISweepResult SingleSweep;
    public UISweepResult[] TenSweeps = new UISweepResult[10];

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }

	// Use this for initialization
	void Start () 
    {
		
	}
	
	// Update is called once per frame
	void Update () 
    {
		
	}

    public void ShowSingleSweep(FightReport rt)
    {
        if(SweepReportObj != null)
        {
            SweepReportObj.SetActive(true);
        }
         
        if(SingleSweepObj != null)
        {
            SingleSweepObj.SetActive(true);
        }

        if(TenSweepsObj != null)
        {
            TenSweepsObj.SetActive(false);
        }

        if(SingleSweep != null)
        {
            SingleSweep.InstData = rt;
        }
    }

    /// <summary>
    /// Panels pair with reports by index, and panels past rts.Length are hidden. A null rts throws,
    /// and reports past ten are not shown.
    /// </summary>
    public void ShowTenSweep(FightReport []rts)
    {
        if(SweepReportObj != null)
        {
            SweepReportObj.SetActive(true);
        }
        
        if(SingleSweepObj != null)
        {
            SingleSweepObj.SetActive(false);
        }

        if(TenSweepsObj != null)
        {
            TenSweepsObj.SetActive(true);
        }

        for(int i = 0; i < TenSweeps.Length; i++)
        {
            if(TenSweeps[i] != null)
            {
                if(i < rts.Length)
                {
                    TenSweeps[i].InstData = rts[i];
                    TenSweeps[i].gameObject.SetActive(true);
                }
                else
                {
                    TenSweeps[i].gameObject.SetActive(false);
                }
            }
        }
    }
}
