/*
 * Each frame, shows the one effect that matches QualityGarde, from 1 to 5, under FxAnthor. Each
 * grade's prefab is instantiated the first time it is needed and cached in mFxes at slot grade
 * minus 1. Later grade changes only deactivate and reactivate these copies and never destroy them.
 * Grade 0, or any value above 5, leaves every copy inactive.
 */
using UnityEngine;

[AddComponentMenu("MM/ShareUI/PlayFxQuality")]
public class UIPlayFxQuality : MonoBehaviour {
	
	public Transform FxAnthor;
	public GameObject FxQuality1;
	public GameObject FxQuality2;
	public GameObject FxQuality3;
	public GameObject FxQuality4;
	public GameObject FxQuality5;
	/// <summary>
	/// Cached instances, one per grade; a slot stays null until its grade is first selected with a
	/// non-null prefab.
	/// </summary>
	GameObject []mFxes = new GameObject[5];
	
	public byte QualityGarde = 1;
	
	public float Quality3Time = 3.0f;
	
	float mCurQuality3Time = 0;
	
	void Start () {
		
	}
	
	void Update () {
		UpdateUI();	
	}
	
	void UpdateUI () {
		// Without an anchor, nothing is created or changed, so copies already made keep their
		// current state.
		if (FxAnthor == null) {
			return;	
		}
		
		if (QualityGarde == 0) {
			for (int i = 0; i < mFxes.Length; i ++) {
				if (mFxes[i] != null && mFxes[i].activeInHierarchy) {
					mFxes[i].SetActive(false);	
				}
			}
			return;
		}
		
		// Each grade block activates its own copy when selected and otherwise deactivates it, so
		// at most one copy is active. Example: going from grade 2 to 4 hides mFxes[1] and creates
		// mFxes[3]; going back to 2 reactivates the existing copy without instantiating again.
		if (QualityGarde == 1 && FxQuality1 != null) {
			if (mFxes[0] == null) {
				mFxes[0] = Object.Instantiate(FxQuality1.gameObject) as GameObject;
				mFxes[0].transform.parent = FxAnthor;
				mFxes[0].transform.localPosition = new Vector3(0, 0, 0);
				mFxes[0].transform.localScale = new Vector3(1, 1, 1);
			}
			
			if (mFxes[0] != null && !mFxes[0].activeInHierarchy) {
				mFxes[0].SetActive(true);	
			}
		} else if (mFxes[0] != null && mFxes[0].activeInHierarchy) {
			mFxes[0].SetActive(false); 
		}
		

		// A selected grade whose prefab is null creates nothing and falls to the else branch, so
		// no effect shows for it.
		if (QualityGarde == 2 && FxQuality2 != null) {
			if (mFxes[1] == null) {
				mFxes[1] = Object.Instantiate(FxQuality2.gameObject) as GameObject;
				mFxes[1].transform.parent = FxAnthor;
				mFxes[1].transform.localPosition = new Vector3(0, 0, 0);
				mFxes[1].transform.localScale = new Vector3(1, 1, 1);
			}
			
			if (mFxes[1] != null && !mFxes[1].activeInHierarchy) {
				mFxes[1].SetActive(true);	
			}
		} else if (mFxes[1] != null && mFxes[1].activeInHierarchy) {
			mFxes[1].SetActive(false); 
		}

        if (QualityGarde == 3 && FxQuality3 != null)
        {
			if (mFxes[2] == null) {
				mFxes[2] = Object.Instantiate(FxQuality3.gameObject) as GameObject;
				mFxes[2].transform.parent = FxAnthor;
				mFxes[2].transform.localPosition = new Vector3(0, 0, 0);
				mFxes[2].transform.localScale = new Vector3(1, 1, 1);
			}
            
            if (mFxes[2] != null && !mFxes[2].activeInHierarchy)
            {
                mFxes[2].SetActive(true);
            }
        }
        else if (mFxes[2] != null && mFxes[2].activeInHierarchy)
        {
            mFxes[2].SetActive(false);
        }

        if (QualityGarde == 4 && FxQuality4 != null)
        {
            if (mFxes[3] == null)
            {
                mFxes[3] = Object.Instantiate(FxQuality4.gameObject) as GameObject;
				mFxes[3].transform.parent = FxAnthor;
				mFxes[3].transform.localPosition = new Vector3(0, 0, 0);
				mFxes[3].transform.localScale = new Vector3(1, 1, 1);
            }

            if (mFxes[3] != null && !mFxes[3].activeInHierarchy)
            {
                mFxes[3].SetActive(true);
            }
        }
        else if (mFxes[3] != null && mFxes[3].activeInHierarchy)
        {
            mFxes[3].SetActive(false);
        }

        if (QualityGarde == 5 && FxQuality5 != null)
        {
            if (mFxes[4] == null)
            {
                mFxes[4] = Object.Instantiate(FxQuality5.gameObject) as GameObject;
                mFxes[4].transform.parent = FxAnthor;
                mFxes[4].transform.localPosition = new Vector3(0, 0, 0);
                mFxes[4].transform.localScale = new Vector3(1, 1, 1);
            }

            if (mFxes[4] != null && !mFxes[4].activeInHierarchy)
            {
                mFxes[4].SetActive(true);
            }
        }
        else if (mFxes[4] != null && mFxes[4].activeInHierarchy)
        {
            mFxes[4].SetActive(false);
        }
	}
	
	
}
