/*
 * Runs a step-by-step tutorial overlay. ShowTeacher takes a list of step strings and a mask,
 * NextStep advances through them, and SetTeacherArea parses each step. When the named target is
 * found active in the current scene, SetTeacherTarget hides it and shows a pulsing clone inside
 * ColliderObject, whose UIButtonMessage calls NextStep on a tap. Otherwise Update keeps polling
 * until the scene has loaded and the target appears. After the last step the mask is cleared and
 * OnTeacherEnd receives the old mask.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("MM/ShareUI/HandleTeacher")]
public class UIHandleTeacher : MonoBehaviour
{
    public delegate void DgtTeacher(uint mMask);
	public static UIHandleTeacher Instance;
    public GameObject TeacherTip;
    public GameObject HandleObject;
	public UILabel UILbBrief;
    public GameObject OverlapObject;
    public GameObject FingerObject;
    public BoxCollider ColliderObject;
    private List<string> mInfos = null;
    /// <summary>
    /// Holds the mask given to ShowTeacher until the last step, when it is passed to OnTeacherEnd.
    /// </summary>
    private uint mMask = 0;
	public DgtTeacher OnTeacherEnd;
    // Use this for initialization
    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    void Start()
    {
        if (HandleObject != null)
        {
            HandleObject.SetActive(false);
        }

        if (ColliderObject != null)
        {
            // Default tap area, used until SetTeacherTarget replaces it with the target's collider
            // size.
            ColliderObject.size = new Vector3(50f,50f,0.1f);
            UIButtonMessage tempMessage = ColliderObject.gameObject.GetComponent<UIButtonMessage>();
            // The click handler is added only if the object has none, so an existing
            // UIButtonMessage keeps its own target and function.
            if(tempMessage == null)
            {
                tempMessage = ColliderObject.gameObject.AddComponent<UIButtonMessage>();
                tempMessage.target = gameObject;
                tempMessage.functionName = "NextStep";
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Handles a target that was missing or not ready when its step began. It is retried every
        // frame until SetTeacherTarget accepts it.
        if(mWaitTarget&&mWaitScene.Equals(Application.loadedLevelName)&&UILoading.Instance.IsLoadingComplete())
        {
            mSrcTarget = GameObject.Find(mTargetName);
            if(mSrcTarget!=null&&mSrcTarget.activeInHierarchy&&SetTeacherTarget(mSrcTarget))
            {
                mWaitTarget = false;
            }
        }
        if(mWaitHideTarget&&hideBtns!=null)
        {
            foreach(string bt in hideBtns)
            {
                if (bt.Equals(string.Empty))
                {
                    continue;
                }
                var obj = GameObject.Find(bt);
                if(obj!=null)
                {
                    obj.SetActive(false);
                    // All listed objects found in this frame are hidden, but the wait ends once
                    // any one is found, so names missing in that frame are not tried again.
                    mWaitHideTarget = false;
                }
            }
        }
    }

    int mCurStep = -1;
    public void ShowTeacher(List<string> targets,uint mask,bool showOverlap)
    {
        if (targets.Count == 0)
        {
            return;
        }

        mMask = mask;
        mInfos = targets;
        // Set to -1 so that the NextStep call below starts at step 0.
        mCurStep = -1;
        mShowOverlap = showOverlap;
        NextStep();
    }

    string mTargetName = string.Empty;
    string mText = string.Empty;

    GameObject mGoTarget = null;

    bool mShowOverlap = true;

    string mWaitScene = string.Empty;
    bool mWaitTarget = false;
    GameObject mSrcTarget = null;

    bool SetTeacherTarget(GameObject goTarget)
    {
        // A UICharacter or UIItem whose data is not set yet makes the target unusable. Returning
        // false keeps the step waiting.
        UICharacter sChar = goTarget.GetComponentInChildren<UICharacter>();
        if(sChar!=null&&sChar.InstChar==null)
        {
            return false;
        }

        UIItem tItem = goTarget.GetComponentInChildren<UIItem>();
        if (tItem != null && tItem.InstItem == null&&tItem.baseItem==null)
        {
            return false;
        }
        
        if (HandleObject != null)
        {
            HandleObject.SetActive(true);
        }
        if (OverlapObject != null)
        {
            OverlapObject.SetActive(mShowOverlap);
        }
        
        // The clone is placed under ColliderObject so it is shown and tapped inside the overlay.
        mGoTarget = Instantiate(goTarget) as GameObject;
        mGoTarget.transform.parent = ColliderObject.transform;
        mGoTarget.transform.localPosition = new Vector3(0f,0f,0f);
        if(sChar!=null)
        {
            UICharacter tChar = mGoTarget.GetComponentInChildren<UICharacter>();
            if(tChar!=null)
            {
                tChar.InstChar = sChar.InstChar;
            }
        }
        if(tItem!=null)
        {
            UIItem newItem = mGoTarget.GetComponentInChildren<UIItem>();
            if(newItem!=null)
            {
                newItem.InstItem = tItem.InstItem;
                newItem.baseItem = tItem.baseItem;
            }
        }
        Vector3 v3 = new Vector3(1f, 1f, 1f);
        // Dividing the lossy scales keeps the clone the same size on screen: a target at world
        // scale 2 under a collider at 0.5 gets localScale 4.
        v3.x = goTarget.transform.lossyScale.x / ColliderObject.transform.lossyScale.x;
        v3.y = goTarget.transform.lossyScale.y / ColliderObject.transform.lossyScale.y;
        v3.z = goTarget.transform.lossyScale.z / ColliderObject.transform.lossyScale.z;
        mGoTarget.transform.localScale = v3;
        mGoTarget.layer = ColliderObject.gameObject.layer;
        mGoTarget.AddComponent<UIPanel>();

        ColliderObject.transform.position = goTarget.transform.position;
        Vector3 tempV3 = ColliderObject.transform.localPosition;
        // Only x and y follow the target, and local z is reset to 0.
        tempV3.z = 0f;
        ColliderObject.transform.localPosition = tempV3;
        TweenPosition[] arrTweenP = mGoTarget.GetComponentsInChildren<TweenPosition>();
        for(int i = 0;i <arrTweenP.Length;++i)
        {
            arrTweenP[i].enabled = false;
        }
        // Colliders on the clone are turned off so that taps land on ColliderObject, which calls
        // NextStep.
        BoxCollider[] arrCollider = mGoTarget.GetComponentsInChildren<BoxCollider>();
        for (int i = 0; i < arrCollider.Length; ++i)
        {
            arrCollider[i].enabled = false;
        }
        TweenScale tScale = mGoTarget.AddComponent<TweenScale>();
        tScale.from = mGoTarget.transform.localScale;
        // Pulses between the clone's scale and 10% larger in x and y, taking 0.5 s each way.
        tScale.to = new Vector3(tScale.from.x * 1.1f,tScale.from.y * 1.1f,1f);
        tScale.duration = 0.5f;
        tScale.style = UITweener.Style.PingPong;
        tScale.method = UITweener.Method.Linear;


        BoxCollider bColider = getColliderTarget(goTarget);
        if(bColider!=null)
        {
            Vector2 t = new Vector2(bColider.size.x,bColider.size.y);
            t.x *= bColider.transform.localScale.x;
            t.y *= bColider.transform.localScale.y;
            if (TeacherTip != null)
            {
                Vector3 tipV3 = goTarget.transform.position;
                // The tip goes above targets at or below y 0 and below higher ones, moved by the
                // collider height plus 80.
                if (tipV3.y <= 0)
                {
                    tipV3.y += t.y + 80f;
                }
                else
                {
                    tipV3.y -= t.y + 80f;
                }

                UISprite sp = TeacherTip.GetComponentInChildren<UISprite>();
                if(sp!=null)
                {
                    float offset = (sp.transform.localScale.x * 0.5f);
                    // Pulls the tip toward the centre by half the sprite width plus 10, or centres
                    // it when the target lies within that half width. A sprite width of 200 and x
                    // of 300 give x 190.
                    if (tipV3.x > offset)
                    {
                        tipV3.x -= (offset + 10);
                    }
                    else if (tipV3.x < -offset)
                    {
                        tipV3.x += (offset + 10);
                    }
                    else
                        tipV3.x = 0;
                }

                TeacherTip.transform.localPosition = tipV3;

            }
            if (ColliderObject != null)
            {
                ColliderObject.size = t;
            }
        }

        if(FingerObject!=null)
        {
            FingerObject.SetActive(true);
        }

        // The original is hidden while the clone stands in for it, and NextStep shows it again.
        goTarget.SetActive(false);

        return true;
    }

    string[] hideBtns = null;
    bool mWaitHideTarget = false;
    void SetTeacherArea(string info)
    {
        // Element 0 is the scene, element 1 the target name optionally followed by $ and
        // comma-separated names to hide, and element 2 the tip text, e.g.
        // "SceneA|BtnA$BtnB,BtnC|Tap here".
        string[] tStrs = info.Split('|');
        string targetScene = tStrs[0];
        string[] tempstr = tStrs[1].Split('$');
        mTargetName = tempstr[0];
        mText = tStrs[2];
        mGoTarget = null;
        if (!mTargetName.Equals(string.Empty))
        {
            // Outside the matching, fully loaded scene the search is skipped and the step waits
            // for Update.
            if (targetScene.Equals(Application.loadedLevelName)&&UILoading.Instance.IsLoadingComplete())
            {
                mSrcTarget = GameObject.Find(mTargetName);
            }
            if (mSrcTarget != null && mSrcTarget.activeInHierarchy)
            {
                if (SetTeacherTarget(mSrcTarget))
                {
                    mWaitTarget = false;
                }
                else
                {
                    mWaitScene = targetScene;
                    mWaitTarget = true;
                }
            }
            else
            {
                mWaitScene = targetScene;
                mWaitTarget = true;
            }
        }
        else
        {
            // An empty target name makes a text-only step with the handle overlay hidden.
            if (HandleObject != null)
            {
                HandleObject.SetActive(false);       
            }
        }

        if(tempstr.Length>1)
        {
            hideBtns = tempstr[1].Split(',');
            mWaitHideTarget = true;
        }

        if (UILbBrief != null)
        {
            UILbBrief.text = mText;
        }
        if (TeacherTip != null)
        {
            // Empty text hides the tip.
            if (string.IsNullOrEmpty(mText))
            {
                TeacherTip.SetActive(false);
            }
            else
            {
                TeacherTip.SetActive(true);
            }
        }
    }

    void NextStep()
    {
        mCurStep++;
        // Before advancing, the real target is shown again, its collider is re-enabled and it is
        // sent an OnClick message through UICamera.Notify, so the tap on the clone acts on the
        // original control.
        if (mSrcTarget != null)
        {
            mSrcTarget.SetActive(true);
            BoxCollider bColider = getColliderTarget(mSrcTarget);
            if(bColider!=null)
            {
                bColider.enabled = true;
                UICamera.Notify(bColider.gameObject, "OnClick", true);
            }
            mSrcTarget = null;
        }
        if(mGoTarget != null)
        {
            mGoTarget.SetActive(false);
            Destroy(mGoTarget);
            mGoTarget = null;
        }
        // After the last step, mInfos and mMask are reset before OnTeacherEnd runs, so the state
        // is already cleared when the callback executes.
        if (mCurStep >= mInfos.Count)
        {
            mInfos = null;
            if (HandleObject != null)
            {
                HandleObject.SetActive(false);
            }
            uint mOldMask = mMask;
            mMask = 0;
			if(OnTeacherEnd!=null)
			{
					OnTeacherEnd(mOldMask);
			}
			
        }
        else
        {
            SetTeacherArea(mInfos[mCurStep]);
        }
    }

    BoxCollider getColliderTarget(GameObject target)
    {
        if (target == null)
        {
            return null;
        }
        // Searches the target and its children first, then each ancestor's subtree in turn up to
        // the root, and returns null if none has a BoxCollider.
        BoxCollider bColider = target.GetComponentInChildren<BoxCollider>();
        Transform tempTran = target.transform;
        while(bColider == null)
        {
            if(tempTran.parent == null)
            {
                break;
            }
            tempTran = tempTran.parent;
            bColider = tempTran.GetComponentInChildren<BoxCollider>();
        }
        return bColider;
    }
}
