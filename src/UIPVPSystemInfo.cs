/*
 * Shows the queued PVP attack reports in Mansion.Main.pvpSystemInfo.newEnemyInfos, one at a time.
 * On start it scatters spoil decorations for all reports, then shows the first report. Each Next
 * removes the report just seen and shows the new head of the list, swapping the Next button for
 * Close on the last one. Revenge asks the server to fight back against the attacker on screen.
 * ShowRevengeInfo stores a defend info and loads the PVP scene.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

[AddComponentMenu("MM/ShareUI/PVPSystemInfo")]
public class UIPVPSystemInfo : MonoBehaviour {

    /// <summary>
    /// Static handle to the live panel, set in Awake and cleared in OnDestroy, so it is null
    /// whenever no panel exists.
    /// </summary>
    public static UIPVPSystemInfo Instance;
    public UILabel LbTotalMoney;
    public UILabel LbTotalPill;

    public UILabel LbAttackerName;
    public UILabel LbIsSuccessful;
    public UILabel LbMoney;
    public UILabel LbPill;

    public GameObject PrefabItemIcon;
    public Transform AnchorItemIcon;

    public GameObject BtnNext;
    public GameObject BtnClosed;
	public GameObject PVPInfoObject;
    /// <summary>
    /// -1 means no report has been shown yet; otherwise it counts Next presses. The report shown is
    /// always element 0, not this index, because each viewed report is removed.
    /// </summary>
    private int mCurNewEnemyIndex = -1;

   

    public GameObject PrefabSpoof;
    public Transform AnchorSpoof;
    public List<UISpoof> SpoofList = new List<UISpoof>();


    void Awake() {
        Instance = this;
    }

    void OnDestroy() {
        Instance = null;
    }

    // Use this for initialization
    void Start() {

        if (BtnClosed != null) {
            BtnClosed.SetActive(false);
        }

        if (BtnNext != null) {
            BtnNext.SetActive(true);
        }

        // Spawns spoil decorations for every queued report at once, not per report shown.
        GenericSpoof();

        NextEnemy();
    }

    // Update is called once per frame
    void Update() {
		// Hides the decoration anchor once SpoofList is empty, which also covers the case where
		// nothing was spawned.
		if (AnchorSpoof != null && AnchorSpoof.gameObject.activeInHierarchy && SpoofList.Count == 0) {
			AnchorSpoof.gameObject.SetActive(false);	
		}
    }

    private void NextEnemy() {
        if (Mansion.Main.pvpSystemInfo == null) {
			if (PVPInfoObject != null) {
				PVPInfoObject.SetActive(false);	
			}
            return;
        }

        // On the first call nothing is removed; later calls drop the report that was on screen.
        // Example with 3 reports: Start shows the first, Next leaves 2, and the next Next leaves 1
        // and swaps Next for Close.
        if (mCurNewEnemyIndex != -1) {
            RemoveEnemy();
        }

        mCurNewEnemyIndex ++;
        
        // After the last report is removed, the index returns to -1 and the panel hides.
        if (Mansion.Main.pvpSystemInfo.newEnemyInfos.Count == 0) {
            mCurNewEnemyIndex = -1;
			if (PVPInfoObject != null) {
				PVPInfoObject.SetActive(false);	
			}
            
            return;
        }
		
		if (PVPInfoObject != null && !PVPInfoObject.activeInHierarchy) {
			PVPInfoObject.SetActive(true);
		}

        if (LbTotalMoney != null) {
            LbTotalMoney.text = Mansion.Main.pvpSystemInfo.totalMoney.ToString();	
        }
        
        if (LbTotalPill != null) {
            LbTotalPill.text = Mansion.Main.pvpSystemInfo.totalPill.ToString();	
        }

        // Switches Next to Close on the last report. Because viewed reports are removed, the
        // report on screen is the last one when it is the only one remaining.
        if (Mansion.Main.pvpSystemInfo.newEnemyInfos.Count == 1) {
            if (BtnClosed != null) {
                BtnClosed.SetActive(true);	
            }

            if (BtnNext != null) {
                BtnNext.SetActive(false);	
            }
        }
        
        PvPSystemInfo.EnemyInfo info = Mansion.Main.pvpSystemInfo.newEnemyInfos[0];

        if (LbAttackerName != null) {
            LbAttackerName.text = info.attackerName;	
        }

        // A failed attack shows zero money and pill, whatever values the report holds.
        if (info.isSuccessful) {
            if (LbIsSuccessful != null) {
                LbIsSuccessful.text = "成功";	
            }
            
            if (LbMoney != null) {
                LbMoney.text = info.money.ToString();	
            }
            
            if (LbPill != null) {
                LbPill.text = info.pill.ToString();	
            }
        } else {
            if (LbIsSuccessful != null) {
                LbIsSuccessful.text = "失败";	
            }
            
            if (LbMoney != null) {
                LbMoney.text = "0";	
            }
            
            if (LbPill != null) {
                LbPill.text = "0";	
            }

        }

        if(PrefabItemIcon != null && AnchorItemIcon != null)
        {
            // Clears the previous report's icons. Destroy is deferred to the end of the frame, so
            // childCount stays the same during this loop, while deactivation hides them at once.
            for (int i = 0; i < AnchorItemIcon.childCount; i ++) {
                Transform child = AnchorItemIcon.GetChild(i);
                child.gameObject.SetActive(false);
                Object.DestroyObject(child.gameObject);
            }

            // Adds one icon per spoil item and one per bet item, each at the anchor's origin, with
            // its sprite named after the item; the sprite sits on the child that holds the
            // BoxCollider.
            foreach(FightResult.PickInfo itemSpoof in info.spoofItems)
            {
                GameObject itemObject = Object.Instantiate(PrefabItemIcon) as GameObject;
                itemObject.transform.parent = AnchorItemIcon;
                itemObject.transform.localPosition = new Vector3(0, 0, 0);
                itemObject.transform.localScale = new Vector3(1, 1, 1);

                BoxCollider itemCollider = itemObject.GetComponentInChildren<BoxCollider>();
                if (itemCollider != null)
                {
                    UISprite sprite = itemCollider.GetComponent<UISprite>();
                    if (sprite != null)
                    {
                        sprite.spriteName = itemSpoof.name;
                    }
                }
            }

            foreach (string itemBet in info.betItems)
            {
                GameObject itemObject = Object.Instantiate(PrefabItemIcon) as GameObject;
                itemObject.transform.parent = AnchorItemIcon;
                itemObject.transform.localPosition = new Vector3(0, 0, 0);
                itemObject.transform.localScale = new Vector3(1, 1, 1);

                BoxCollider itemCollider = itemObject.GetComponentInChildren<BoxCollider>();
                if (itemCollider != null)
                {
                    UISprite sprite = itemCollider.GetComponent<UISprite>();
                    if (sprite != null)
                    {
                        sprite.spriteName = itemBet;
                    }
                }
            }
        }

        

    }

    void RemoveEnemy() {
        if (Mansion.Main.pvpSystemInfo.newEnemyInfos.Count > 0) {
            Mansion.Main.pvpSystemInfo.newEnemyInfos.RemoveAt(0);
        }
    }

    void ClearInfo() {
        Mansion.Main.pvpSystemInfo.newEnemyInfos.Clear();
    }

    private void GenericSpoof() {
        
        if (Mansion.Main.pvpSystemInfo == null) {
            return;
        }

        if (PrefabSpoof == null) {
            return;
        }

        
        foreach (PvPSystemInfo.EnemyInfo itemInfo in Mansion.Main.pvpSystemInfo.newEnemyInfos) {
            foreach (FightResult.PickInfo itemSpoof in itemInfo.spoofItems) {
                for (int i = 0; i < itemSpoof.count; i++) {
                    GameObject spoofObj = Object.Instantiate(PrefabSpoof) as GameObject;
                    spoofObj.transform.parent = AnchorSpoof;
                    // Integer Random.Range excludes its maximum, so x falls in -300..299 and y in
                    // -400..399; rotation is within ±45 degrees and the uniform scale is 0.7 to
                    // 1.2.
                    spoofObj.transform.localPosition = new Vector3(Random.Range(-300, 300), Random.Range(-400, 400), 0);
                    spoofObj.transform.localRotation = Quaternion.Euler(0, 0, Random.Range(-45f, 45f));
                    float scale = Random.Range(0.7f, 1.2f);
                    spoofObj.transform.localScale = new Vector3(scale, scale, 1);

                    UISpoof instSpoof = spoofObj.GetComponentInChildren<UISpoof>();

                    // Only objects with a UISpoof are tracked; others still spawn but never count
                    // toward SpoofList.
                    if (instSpoof != null) {
                        instSpoof.SetSpoof(itemSpoof.name);
                        SpoofList.Add(instSpoof);
                    }
                }
            }
        }
    }

    void Revenge() {
        // Needs a report on screen. The revenge target is the head report, which is then removed
        // without showing the next one.
        if (mCurNewEnemyIndex == -1 || 0 >= Mansion.Main.pvpSystemInfo.newEnemyInfos.Count) {
            return;
        }

        PvPSystemInfo.EnemyInfo info = Mansion.Main.pvpSystemInfo.newEnemyInfos[0];

        FightMsg.Instance().SubmitPVPRevenge(info.attackerName);
        RemoveEnemy();
    }

    public static void ShowRevengeInfo(PvPDefendInfo defendInfo)
    {
        UIPvPDefendInfo.IsRevenge = true;
        UIPvPDefendInfo.instDefendInfo = defendInfo;

        Assign.Instance().SavePvPDefendInfo(UIPvPDefendInfo.instDefendInfo);
        UILoading.Instance.LoadScene("PVP");
    }

	


}
