/*
 * Shows an NPC's character in a separate scene. The first request for a scene loads it and records
 * a null placeholder, and later frames find the scene's named object and bind the character to it.
 * Repeat requests reuse the recorded object, rebinding and reactivating it. The static instNpc
 * carries the character across the scene load.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("MM/ShareUI/ShowNpcInfo")]
public class UIShowNpcInfo : MonoBehaviour {

    public UICharacter NPC;

    public static InstCharacter instNpc;

    public string SceneName = string.Empty;

    public string SceneNpcObjectName = string.Empty;

    /// <summary>
    /// Maps scene name to the found NPC object; a null value means the scene was requested but its
    /// object has not been found yet. The map is per instance.
    /// </summary>
    private Dictionary<string, GameObject> NpcObjects = new Dictionary<string, GameObject>();

    private static GameObject mCurNpcObject = null;

	// Use this for initialization
	void Start () {
	}
	
    void OnDestroy()
    {
        NpcObjects.Remove(SceneName);
    }

	// Update is called once per frame
	void Update () {
        // Polls while the entry is null. GameObject.Find returns only active objects, so the
        // search repeats until the loaded scene's object exists and is active.
        if (NpcObjects.ContainsKey(SceneName) && NpcObjects[SceneName] == null)
        {
            mCurNpcObject = GameObject.Find(SceneNpcObjectName);
            if (mCurNpcObject != null)
            {
                mCurNpcObject.GetComponent<UICharacter>().InstChar = instNpc;
                NpcObjects[SceneName] = mCurNpcObject;
                mCurNpcObject = null;
            }
        }
	}

    /// <summary>
    /// Loads through the loading screen. ShowNpcAddon loads additively instead and leaves
    /// UINpcHouse.CurNpc unchanged. With an empty SceneName, both only clear CurItem.
    /// </summary>
    public void ShowNpc()
    {
        UINpcHouse.CurItem = null;
        UINpcHouse.CurNpc = NPC.InstChar;

        if (!NpcObjects.ContainsKey(SceneName))
        {
            if (!string.IsNullOrEmpty(SceneName))
            {
                UILoading.Instance.LoadScene(SceneName);
                instNpc = NPC.InstChar;
                NpcObjects.Add(SceneName, null);
            }
        }
        else
        {
            instNpc = NPC.InstChar;

            mCurNpcObject = NpcObjects[SceneName];
            if (mCurNpcObject != null)
            {
                mCurNpcObject.GetComponent<UICharacter>().InstChar = NPC.InstChar;
                mCurNpcObject.SetActive(true);
            }
        }
    }

    public void ShowNpcAddon()
    {
        UINpcHouse.CurItem = null;

        if (!NpcObjects.ContainsKey(SceneName))
        {
            if (!string.IsNullOrEmpty(SceneName))
            {
                Application.LoadLevelAdditive(SceneName);
                instNpc = NPC.InstChar;
                NpcObjects.Add(SceneName, null);
            }
        }
        else
        {
            instNpc = NPC.InstChar;

            mCurNpcObject = NpcObjects[SceneName];
            if (mCurNpcObject != null)
            {
                mCurNpcObject.GetComponent<UICharacter>().InstChar = NPC.InstChar;
                mCurNpcObject.SetActive(true);
            }
        }
    }
}
