using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Plays a list of dialogue lines one at a time on a timer; each line may name up to three speakers
/// on the left or the right.
/// </summary>
[AddComponentMenu("MM/ShareUI/Story")]
public class UIStory : MonoBehaviour 
{
    public float DialogTime = 1.0f;

    public static UIStory Instance;
    public Transform NpcL1;
    public Transform NpcL2;
    public Transform NpcL3;
    public Transform NpcR1;
    public Transform NpcR2;
    public Transform NpcR3;
    public UILabel LbTitle;
    public UILabel LbDialog;

    string[] lNpces = new string[3];
    string[] rNpces = new string[3];
    GameObject[] mPrefabL = new GameObject[3];
    GameObject[] mPrefabR = new GameObject[3];

    List<string> mStory = null;

    int mCurDialogIndex = -1;

    float mCurDialogTime = 0;

    /// <summary>
    /// Opaque value from the caller, handed back through OnStoryEnd when the story finishes.
    /// </summary>
    uint mMask = 0;

    public delegate void DgtStory(uint mMask);

    public DgtStory OnStoryEnd = null;

    bool mWaite = false;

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
        gameObject.SetActive(false);
    }

    void Update()
    {
        if(mStory != null)
        {
            if (!mWaite)
            {
                // Speaker models are rebuilt in Update, not in NextDialog, so a change in speaker
                // shows on the next frame.
                for (int i = 0; i < 3; i++)
                {
                    UpdatePrefab(lNpces[i], GetLNpcAnchor(i + 1), ref mPrefabL[i]);
                }

                for (int i = 0; i < 3; i++)
                {
                    UpdatePrefab(rNpces[i], GetRNpcAnchor(i + 1), ref mPrefabR[i]);
                }
                mCurDialogTime -= Time.deltaTime;

                if (mCurDialogTime <= 0)
                {
                    NextDialog();
                }
            }

            // Dialogue does not start until loading ends; the first line then plays at once.
            if(mWaite && UILoading.Instance.IsLoadingComplete())
            {
                mWaite = false;
                NextDialog();
            }
        }
    }

    public void Reset()
    {
        OnStoryEnd = null;
        mStory = null;
        mWaite = false;
        gameObject.SetActive(false);
        mMask = 0;
    }

    public void ShowStory(List<string> story, uint mask)
    {
        // A story already in progress is not replaced; the new call is ignored.
        if(mStory != null)
        {
            return;
        }

        mStory = story;
        mMask = mask;
        mCurDialogIndex = -1;

        // A null story ends at once, so OnStoryEnd still fires with the mask.
        if(story == null)
        {
            storyOver();
            return;
        }

        gameObject.SetActive(true);

        if(UILoading.Instance.IsLoadingComplete())
        {
            NextDialog();
        }else
        {
            mWaite = true;
        }
    }

    /// <summary>
    /// Lines are "X-a,b:text", where "R-" puts speakers a and b on the right and any other
    /// two-character prefix puts them on the left. Lines with no ':' clear every speaker. Text
    /// after a second ':' is dropped.
    /// </summary>
    public void NextDialog()
    {
        mCurDialogIndex++;
        mCurDialogTime = DialogTime;

        if(mCurDialogIndex >= mStory.Count)
        {
            storyOver();
        }
        else
        {
            string title = string.Empty;
            string dialog = mStory[mCurDialogIndex];
            if (mStory[mCurDialogIndex].Contains(":"))
            {
                string[] values = mStory[mCurDialogIndex].Split(':');
                title = values[0];
                dialog = values[1];
            }

            if(!title.Equals(string.Empty))
            {
                bool onlyL = true;
                if(title.StartsWith("R-"))
                {
                    onlyL = false;
                }
                
                // Any title shorter than two characters throws here.
                title = title.Substring(2);
                string[] npces = title.Split(',');

                for(int i = 0; i < lNpces.Length; i++)
                {
                    if(onlyL && i < npces.Length)
                    {
                        lNpces[i] = npces[i];
                    }
                    else
                    {
                        lNpces[i] = string.Empty;
                    }
                }

                for(int i = 0; i < rNpces.Length; i++)
                {
                    if(!onlyL && i < npces.Length)
                    {
                        rNpces[i] = npces[i];
                    }
                    else
                    {
                        rNpces[i] = string.Empty;
                    }
                }
            }else
            {
                for(int i = 0; i < lNpces.Length; i++) lNpces[i] = string.Empty;
                for(int i = 0; i < rNpces.Length; i++) rNpces[i] = string.Empty;
            }

            if(LbDialog != null)
            {
                LbDialog.text = dialog;
            }

            if(LbTitle != null)
            {
                LbTitle.text = title;
            }
        }
    }

    void storyOver()
    {
        mStory = null;

        gameObject.SetActive(false);

        // The mask is cleared before the callback, so a callback that starts a new story gets a
        // clean state.
        uint mask = mMask;
        mMask = 0;

        if(OnStoryEnd != null)
        {
            OnStoryEnd(mask);
        }
    }

    Transform GetLNpcAnchor(int index)
	{
		if(index == 1)
		{
			return NpcL1;
		}
		else if(index == 2)
		{
			return NpcL2;
		}
		else if(index == 3)
		{
			return NpcL3;
		}

		return null;
	}
    
    Transform GetRNpcAnchor(int index)
	{
		if(index == 1)
		{
			return NpcR1;
		}
		else if(index == 2)
		{
			return NpcR2;
		}
		else if(index == 3)
		{
			return NpcR3;
		}
		
		return null;
	}
    
	void UpdatePrefab(string npcName, Transform tf, ref GameObject prefab)
	{
		if(tf == null || npcName == null)
		{
			return;
		}

		// Models are matched by object name, so the same speaker on the next line keeps its model
		// and a new one replaces it.
		if(prefab == null || !prefab.name.Equals(npcName))
		{
			if(prefab != null)
			{
				DestroyObject(prefab);
			}

			if(!npcName.Equals(string.Empty))
			{
                if(npcName.Equals("妹子"))
                {
                    prefab = GameDate.Instance().InitGameObj("妹子", GameDate.ResType.角色, tf);
                    if(prefab != null)
                    {
                        prefab.name = npcName;
                    }
                }
                else
                {
				    prefab = GameDate.Instance().InitGameObj(npcName, GameDate.ResType.角色, tf);
                
				    if(prefab != null)
				    {
					    prefab.name = npcName;
				    }
                }
			}
		}
	}
}
