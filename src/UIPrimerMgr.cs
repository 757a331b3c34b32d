/*
 * Drives the step-by-step tutorial. Init subscribes to story, teacher and battle events and loads
 * story.xml; Update parses it, then loads xinshouliucheng.xml into PrimerDataList, and StartPhase
 * picks where to resume from the local file and Mansion.Main.primerList. Each phase waits for
 * loading and any delay before NextStep dispatches on its step type. Completion events tagged with
 * PRIMER_MASK, a tutorial fight ending, a matching confirm or a destroyed jump object call
 * getNextPhase, which saves progress and plays the next entry. Progress -1 means finished.
 */
using UnityEngine;
using System.Collections;
using System.Xml;
using System.IO;
using System.Collections.Generic;
using System;
using System.Text;

// 逐级喂奶
[AddComponentMenu("MM/ShareUI/PrimerMgr")]
public class UIPrimerMgr : MonoBehaviour 
{
    /// <summary>
    /// Holds the current phase and the position inside its Infos list; PlayPhase resets stepIndex
    /// to 0.
    /// </summary>
    struct PrimerDataInfo
    {
        public PrimerData primerData;
        public int stepIndex;
    }

    /// <summary>
    /// Tag passed to the story and teacher windows; their end events are ignored unless they carry
    /// this value.
    /// </summary>
    private const uint PRIMER_MASK = 100;

    public static UIPrimerMgr mInstance;

    public GameObject OverlapObject;

    private PrimerData.PRIMER_TYPE mCurPrimerType;
    /// <summary>
    /// Has one slot, indexed by the primer type cast to uint; initPrimerDataList gives every entry
    /// the 流程 type.
    /// </summary>
    private PrimerDataInfo[] mCurPhase = new PrimerDataInfo[1];
    /// <summary>
    /// Countdown in seconds before the next step. A value at or below zero means no countdown, and
    /// PlayPhase sets -1 to cancel one in progress.
    /// </summary>
    private float mCurDelayTime;

    private bool mLeaveChuzheng = true;
    /// <summary>
    /// Non-empty while a jump step waits for its scene to finish loading.
    /// </summary>
    private string jumpSceneName = string.Empty;
    
    /// <summary>
    /// Set while a fight step waits for monster data; Update polls for it.
    /// </summary>
    private bool mWaitFight;
    private bool mWaitPlayPhase;

    private string PathURL = string.Empty;

    private SelectChief[] npces = null;
    /// <summary>
    /// Progress still to be reported to the server. playHandle submits it and resets it to 0, so a
    /// saved phase of 0 is never sent that way.
    /// </summary>
    public int savePhase = 0;

    public static UIPrimerMgr Instance()
    {
        return mInstance;
    }

    // Use this for initialization
    void Awake()
    {
        mInstance = this;
    }

    void OnDestroy()
    {
        mInstance = null;
        if (UIStory.Instance != null)
        {
            UIStory.Instance.OnStoryEnd -= OnStoryEnd;
        }
        if (UIHandleTeacher.Instance != null)
        {
            UIHandleTeacher.Instance.OnTeacherEnd -= OnTeacherEnd;
        }
        Room.BattleOver -= OnFightEnd;
    }

    WWW storyXml;
    WWW primerDataXml;
    Dictionary<string, List<string>> storyList;
    public PrimerData[] PrimerDataList;

    /// <summary>
    /// Only starts the request; Update notices when storyXml is done and parses it.
    /// </summary>
    public IEnumerator LoadStory(string path)
    {
        storyXml = new WWW(path);
        yield return storyXml;
    }

    public IEnumerator LoadPrimerData(string path)
    {
        primerDataXml = new WWW(path);
        yield return primerDataXml;
    }

    /// <summary>
    /// Flattens XML into a map from each child element name of Root to its attributes. For example,
    /// &lt;Root&gt;&lt;Node_1 a="x"/&gt;&lt;/Root&gt; gives {"Node_1": {"a":"x"}}. A missing Root
    /// returns false. A parse error, a repeated element or attribute name, or a non-element child
    /// such as a comment throws inside the try and also returns false, though entries added before
    /// the failure stay in attsList.
    /// </summary>
    public bool GetHMapFromXml(string xmlInfo, ref Dictionary<string, Dictionary<string, string>> attsList)
    {
        try
        {
            byte[] buff = Encoding.UTF8.GetBytes(xmlInfo);
            MemoryStream ms = new MemoryStream(buff);
            XmlDocument tXmlDoc = new XmlDocument();
            // Turns off resolution of external entities and DTDs while loading.
            tXmlDoc.XmlResolver = null;
            tXmlDoc.Load(ms);
            XmlElement tRootData = (XmlElement)tXmlDoc.SelectSingleNode("Root");
            if (tRootData == null)
            {
                return false;
            }
            if (attsList == null)
            {
                attsList = new Dictionary<string, Dictionary<string, string>>();
            }
            for (int di = 0; di < tRootData.ChildNodes.Count; di++)
            {
                XmlElement xmlNode = (XmlElement)tRootData.ChildNodes.Item(di);
                Dictionary<string, string> strMap = new Dictionary<string, string>();
                for (int ai = 0; ai < xmlNode.Attributes.Count; ai++)
                {
                    XmlAttribute attr = (XmlAttribute)xmlNode.Attributes.Item(ai);
                    strMap.Add(attr.Name, attr.Value);
                }
                attsList.Add(xmlNode.Name, strMap);
            }
        }
        catch (Exception e)
        {
            Console.WriteLine("Exception: {0}", e.Message);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Reads the phase from &lt;Root&gt;&lt;Primer Phase="..."/&gt;&lt;/Root&gt; in a per-player
    /// file named after Mansion.Main.name; if there is no file or no Root, it returns 0.
    /// </summary>
    public int ReadPrimerPhase()
    {
        string xmlFile = Application.persistentDataPath + "/" + Mansion.Main.name + ".xml";
        FileInfo file = new FileInfo(xmlFile);
        if (!file.Exists)
        {
            return 0;
        }
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.Load(xmlFile);
        XmlElement root = (XmlElement)doc.SelectSingleNode("Root");
        if (root == null)
        {
            return 0;
        }
        XmlElement xmlElement = (XmlElement)root.GetElementsByTagName("Primer").Item(0);
        string tag = xmlElement.GetAttribute("Phase");
        return int.Parse(tag);
    }

    /// <summary>
    /// Overwrites that file with a single Primer element, so ReadPrimerPhase returns the last value
    /// written.
    /// </summary>
    public void WritePrimerPhase(int phase)
    {
        string xmlFile = Application.persistentDataPath + "/" + Mansion.Main.name + ".xml";
        XmlDocument doc = new XmlDocument();
        //xml声明
        XmlDeclaration dec = doc.CreateXmlDeclaration("1.0", "utf-8", string.Empty);
        doc.AppendChild(dec);
        //根节点
        XmlElement root = doc.CreateElement("Root");
        //插入根节点
        doc.AppendChild(root);
        //节点
        XmlElement xmlElement = doc.CreateElement("Primer");
        root.AppendChild(xmlElement);
        //节点属性
        XmlAttribute xmlAttribute = doc.CreateAttribute("Phase");
        xmlAttribute.Value = phase.ToString();
        xmlElement.Attributes.Append(xmlAttribute);
        doc.Save(xmlFile);
    }

	// Use this for initialization
	void Start () 
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			PathURL = Application.streamingAssetsPath + "/";
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			PathURL = Application.dataPath + "/Raw/";
		}
		else if (Application.platform == RuntimePlatform.WindowsEditor)
		{
			PathURL = "file://" + Application.dataPath + "/StreamingAssets/";
		}
		else
		{
			PathURL = Application.dataPath + "/StreamingAssets/";
		}

        // The overlay starts hidden; getNextPhase shows it between phases and NextStep hides it.
        if (OverlapObject != null && OverlapObject.activeInHierarchy)
        {
            OverlapObject.SetActive(false);
        }
	}

	// Update is called once per frame
	void Update () 
	{
        // Loading is chained: the step list is requested only after the story file is parsed,
        // because 剧情 steps look up their text in storyList.
        if (storyXml != null && storyXml.isDone)
        {
            initPrimerStory();
            storyXml = null;

            StartCoroutine(LoadPrimerData(PathURL + "xinshouliucheng.xml"));
        }
        if (primerDataXml != null && primerDataXml.isDone)
        {
            initPrimerDataList();
            primerDataXml = null;
            // If the story file failed to parse, storyList stays null and no phase starts.
            if (storyList != null)
            {
                StartPhase();
            }
        }

        if (mWaitFight)
        {
            // Resumes a fight step once the monsters requested by playFight have arrived.
            if (BaseCharacter.MonsterList.Count > 0)
            {
                mWaitFight = false;
                FightMsg.Instance().SubmitPrimerGetStage(mCurPhase[(uint)mCurPrimerType].primerData.Infos[mCurPhase[(uint)mCurPrimerType].stepIndex]);
            }
        }
        // Nothing advances while a scene is loading. A queued phase is played first; otherwise the
        // delay counts down by frame time and then runs NextStep.
        if (UILoading.Instance.IsLoadingComplete())
        {
            if (mWaitPlayPhase)
            {
                mWaitPlayPhase = false;
                playPhase();
            }
            else if (mCurDelayTime > 0.0f)
            {
                mCurDelayTime -= Time.deltaTime;
                if (mCurDelayTime <= 0.0f)
                {
                    NextStep(mCurPrimerType);
                }
            }
        }

        if (!jumpSceneName.Equals(string.Empty))
        {
            // A jump step completes only once loading is done and the target scene is the loaded
            // level. The UIPrimerJump created here then advances the primer when it is destroyed.
            if (UILoading.Instance.IsLoadingComplete()
                && jumpSceneName.Equals(Application.loadedLevelName))
            {
                jumpSceneName = string.Empty;
                GameObject jump = new GameObject("UIPrimerJump");
                UIPrimerJump uTeacher = jump.AddComponent<UIPrimerJump>();
                uTeacher.primerData = mCurPhase[(uint)mCurPrimerType].primerData;
            }
        }
	}

    /// <summary>
    /// Does nothing without Mansion.Main, which also names the progress file. Assigning null to
    /// OnTeacherEnd drops every earlier handler before this one is added.
    /// </summary>
    public void Init()
    {
        if (Mansion.Main == null)
        {
            return;
        }
        UIStory.Instance.Reset();
        UIStory.Instance.OnStoryEnd += OnStoryEnd;
        UIHandleTeacher.Instance.OnTeacherEnd = null;
        UIHandleTeacher.Instance.OnTeacherEnd += OnTeacherEnd;
        Room.BattleOver += OnFightEnd;

        StartCoroutine(LoadStory(PathURL + "story.xml"));
    }

    /// <summary>
    /// Reconciles local and server progress. For example, if the file says 5 and primerList says 3,
    /// then 5 is adopted and kept in savePhase for the next operation step to report. If the file
    /// says -1, the server is told -1 when its value differs; if only the server says -1, the file
    /// is set to -1. In either case nothing plays.
    /// </summary>
    void StartPhase()
    {
        int xmlPhase = ReadPrimerPhase();
        int dbPhase = Mansion.Main.primerList[(uint)mCurPrimerType];
        if (xmlPhase == -1)
        {
            if (dbPhase != -1)
            {
                CharacterMsg.Instance().SubmitGetPrimerPhase(mCurPrimerType, -1);
            }
            return;
        }
        else if (dbPhase == -1)
        {
            if (xmlPhase != -1)
            {
                WritePrimerPhase(-1);
            }
            return;
        }
        else if (xmlPhase > dbPhase)
        {
            Mansion.Main.primerList[(uint)mCurPrimerType] = xmlPhase;
            dbPhase = xmlPhase;
            savePhase = xmlPhase;
        }
        // Plays the first entry from the resume point whose 保存 value is 2; if none has it, nothing
        // plays.
        for (int phase = dbPhase; phase < PrimerDataList.Length; phase++)
        {
            if (PrimerDataList[phase].flag == 2)
            {
                PlayPhase(PrimerDataList[phase]);
                break;
            }
        }
    }

    void initPrimerStory()
    {
        if (storyXml == null)
        {
            return;
        }

        Dictionary<string, Dictionary<string, string>> attsList = null;
        if (GetHMapFromXml(storyXml.text, ref attsList))
        {
            storyList = new Dictionary<string, List<string>>();
            foreach (KeyValuePair<string, Dictionary<string, string>> kv in attsList)
            {
                List<string> text = new List<string>();
                // Story nodes are named "Node_" plus the key that 剧情 steps give as 参数, and all of
                // a node's attribute values become that key's lines.
                string key = kv.Key.Replace("Node_", string.Empty);
                Dictionary<string, string> map = kv.Value;
                foreach (KeyValuePair<string, string> ak in map)
                {
                    text.Add(ak.Value);
                }
                storyList.Add(key, text);
            }
        }
    }

    void initPrimerDataList()
    {
        if (primerDataXml == null)
        {
            return;
        }

        Dictionary<string, Dictionary<string, string>> attsList = null;
        if (GetHMapFromXml(primerDataXml.text, ref attsList))
        {
            // The array size is the number of step elements, and each step is stored at its
            // 1-based 编号 minus one. 编号 values must therefore run from 1 to that count without
            // gaps, or the array gets null holes or an index error.
            PrimerDataList = new PrimerData[attsList.Count];
            foreach (KeyValuePair<string, Dictionary<string, string>> kv in attsList)
            {
                Dictionary<string, string> att = kv.Value;
                PrimerData data = new PrimerData();
                data.primerType = PrimerData.PRIMER_TYPE.流程;
                data.Index = byte.Parse(att["编号"]);
                data.Type = (PrimerData.STEP_TYPE)Enum.Parse(typeof(PrimerData.STEP_TYPE), att["类型"]);
                // 延迟 and 保存 are optional; a missing or empty attribute leaves the default.
                if (att.ContainsKey("延迟") && !att["延迟"].Equals(string.Empty))
                {
                    data.delayTime = float.Parse(att["延迟"]);
                }
                if (att.ContainsKey("保存") && !att["保存"].Equals(string.Empty))
                {
                    data.flag = int.Parse(att["保存"]);
                }
                string param = att["参数"];
                if (data.Type == PrimerData.STEP_TYPE.剧情)
                {
                    List<string> text = storyList[param];
                    if (text != null)
                    {
                        data.Infos = text;
                    }
                }
                else if (data.Type == PrimerData.STEP_TYPE.操作 || data.Type == PrimerData.STEP_TYPE.操作等待)
                {
                    // Operation steps take '#'-separated handles and reward steps take
                    // ','-separated entries, with empty pieces skipped, so "a#b#" gives two. Any
                    // other type keeps 参数 whole as one entry.
                    string[] handles = param.Split('#');
                    for (int ii = 0; ii < handles.Length; ii++)
                    {
                        if (string.IsNullOrEmpty(handles[ii]))
                        {
                            continue;
                        }
                        data.Infos.Add(handles[ii]);
                    }
                }
                else if (data.Type == PrimerData.STEP_TYPE.奖励)
                {
                    string[] rewards = param.Split(',');
                    for (int ii = 0; ii < rewards.Length; ii++)
                    {
                        if (string.IsNullOrEmpty(rewards[ii]))
                        {
                            continue;
                        }
                        data.Infos.Add(rewards[ii]);
                    }
                }
                else
                {
                    data.Infos.Add(param);
                }

                PrimerDataList[data.Index - 1] = data;
            }
        }
    }

    public void PlayPhase(PrimerData data)
    {
        if (data == null)
        {
            return;
        }
        mCurPrimerType = data.primerType;
        // Setting a phase resets its step and cancels any pending delay, and playback waits while
        // a scene is loading. A null phase is ignored.
        mCurPhase[(uint)mCurPrimerType].primerData = data;
        mCurPhase[(uint)mCurPrimerType].stepIndex = 0;
        mCurDelayTime = -1.0f;

        if (UILoading.Instance.IsLoadingComplete())
        {
            playPhase();
        }
        else
        {
            mWaitPlayPhase = true;
        }
    }

    void playPhase()
    {
        PrimerData data = mCurPhase[(uint)mCurPrimerType].primerData;
        // A positive delay defers NextStep until Update's countdown ends; otherwise the step runs
        // at once.
        if (data.delayTime > 0.0f)
        {
            mCurDelayTime = data.delayTime;
        }
        else
        {
            NextStep(mCurPrimerType);
        }
    }

    public void NextStep(PrimerData.PRIMER_TYPE type)
    {
        if (OverlapObject != null && OverlapObject.activeInHierarchy)
        {
            OverlapObject.SetActive(false);
        }

        PrimerData data = mCurPhase[(uint)type].primerData;

        // Reward phases grant their reward and move on whatever their Infos hold.
        if (data.Type == PrimerData.STEP_TYPE.奖励)
        {
            playReward();
            getNextPhase();
            return;
        }

        int index = mCurPhase[(uint)type].stepIndex;
        // PlayPhase sets stepIndex to 0, so a phase with empty Infos skips straight to the next
        // one.
        if (index < data.Infos.Count)
        {
            switch (data.Type)
            {
                case PrimerData.STEP_TYPE.战斗:
                    playFight();
                    break;
                case PrimerData.STEP_TYPE.剧情:
                    playStory();
                    break;
                case PrimerData.STEP_TYPE.操作:
                    playHandle(true);
                    break;
                case PrimerData.STEP_TYPE.操作等待:
                    playHandle(false);
                    break;
                case PrimerData.STEP_TYPE.奖励:
                    playReward();
                    break;
                case PrimerData.STEP_TYPE.跳转:
                    playJump();
                    break;
                case PrimerData.STEP_TYPE.战斗等待:
                    playFightWait();
                    break;
                // 助战 swaps the hero and moves on without waiting for any event.
                case PrimerData.STEP_TYPE.助战:
                    playFightHelp();
                    getNextPhase();
                    break;
                default:
                    break;
            }
        }
        else
        {
            getNextPhase();
        }
    }

    void OnTeacherEnd(uint mask)
    {
        if (mask != PRIMER_MASK)
        {
            return;
        }
        getNextPhase();
    }

    void OnStoryEnd(uint mask)
    {
        if (mask != PRIMER_MASK)
        {
            return;
        }
        getNextPhase();
    }

    void OnFightEnd(BaseStage.BATTLE_TYPE battleType)
    {
        if (battleType != BaseStage.BATTLE_TYPE.新手教程)
        {
            return;
        }
        getNextPhase();
    }

    void OnFightWait(string name)
    {
        if (!mCurPhase[(uint)mCurPrimerType].primerData.Infos[mCurPhase[(uint)mCurPrimerType].stepIndex].Equals(name))
        {
            return;
        }
        Room.ComfirmNewer -= OnFightWait;
        getNextPhase();
    }

    /// <summary>
    /// Advances past the current phase. Example: 编号 4 gives position 3; if its 保存 is 1, then 3 is
    /// written and kept in savePhase, and entry 4 is recorded in primerList and played. After the
    /// last entry, progress becomes -1 locally, on the server and in primerList, and
    /// PlayPhase(null) leaves the finished phase in place.
    /// </summary>
    public void getNextPhase()
    {
        int dex = mCurPhase[(uint)mCurPrimerType].primerData.Index - 1;
        bool save = PrimerDataList [dex].flag == 1;
        if (save)
        {
            savePhase = dex;
            WritePrimerPhase(dex);
        }

        if ((dex = dex + 1) < PrimerDataList.Length)
        {
            if (OverlapObject != null && !OverlapObject.activeInHierarchy)
            {
                OverlapObject.SetActive(true);
            }
			Mansion.Main.primerList[(uint)mCurPrimerType] = dex;
            PlayPhase(PrimerDataList[dex]);
        }
        else
        {
            WritePrimerPhase(-1);
            CharacterMsg.Instance().SubmitGetPrimerPhase(mCurPrimerType, -1);
			Mansion.Main.primerList[(uint)mCurPrimerType] = -1;
            PlayPhase(null);
        }
    }

    void playFight()
    {
        // With no monsters loaded, they are requested, and Update submits the stage once they
        // arrive.
        if (BaseCharacter.MonsterList.Count == 0)
        {
            mWaitFight = true;
            CharacterMsg.Instance().SubmitGetNpcMonster();
        }
        else
        {
            FightMsg.Instance().SubmitPrimerGetStage(mCurPhase[(uint)mCurPrimerType].primerData.Infos[mCurPhase[(uint)mCurPrimerType].stepIndex]);
        }
    }

    void playStory()
    {
        UIStory.Instance.ShowStory(mCurPhase[(uint)mCurPrimerType].primerData.Infos, PRIMER_MASK);
    }

    void playHandle(bool showOverlap)
    {
        UIHandleTeacher.Instance.ShowTeacher(mCurPhase[(uint)mCurPrimerType].primerData.Infos, PRIMER_MASK, showOverlap);
        if(savePhase != 0)
        {
            CharacterMsg.Instance().SubmitGetPrimerPhase(mCurPrimerType, savePhase);
            savePhase = 0;
        }
    }
    /// <summary>
    /// The handler is removed in OnFightWait only when a confirm carries the expected name; other
    /// names leave it subscribed.
    /// </summary>
    void playFightWait()
    {
        Room.ComfirmNewer += OnFightWait;
    }
    void playFightHelp()
    {
        string name = mCurPhase[(uint)mCurPrimerType].primerData.Infos[0];
        Room.Instance().ChangeHerobyEvent(name,true);
    }
    void playJump()
    {
        string scene = mCurPhase[(uint)mCurPrimerType].primerData.Infos[mCurPhase[(uint)mCurPrimerType].stepIndex];
        // If the game is already in the target scene, the jump object is made now; otherwise
        // Update makes it after that scene loads.
        if (!Application.loadedLevelName.Equals(scene))
        {
            jumpSceneName = scene;
        }
        else
        {
            GameObject jump = new GameObject("UIPrimerJump");
            UIPrimerJump uTeacher = jump.AddComponent<UIPrimerJump>();
            uTeacher.primerData = mCurPhase[(uint)mCurPrimerType].primerData;
        }
    }
    void playReward()
    {
        PrimerData data = mCurPhase[(uint)mCurPrimerType].primerData;
        if (data.Money > 0)
        {
            Mansion.Main.money += data.Money;
        }

        if (data.Gold > 0)
        {
            Mansion.Main.gold += data.Gold;
        }
        if (data.Pill > 0)
        {
            Mansion.Main.expPill += data.Pill;
        }
        if (data.Token > 0)
        {
            Mansion.Main.heroToken += data.Token;
        }
        // Hero souls are comma-separated "nameXcount" pairs; for example, "aX3,bX2" adds 3 of a
        // and 2 of b. Entries without an X are skipped.
        if (!data.heroSoulInfo.Equals(string.Empty))
        {
            string[] soulInfos = data.heroSoulInfo.Split(',');
            foreach (string info in soulInfos)
            {
                if (info.Equals(string.Empty))
                {
                    continue;
                }
                string[] soulInfo = info.Split('X');
                if (soulInfo.Length > 1)
                {
                    uint count = uint.Parse(soulInfo[1]);
                    Mansion.Main.AddHeroSoul(soulInfo[0], count);
                }
            }
        }
        if (data.HeroList.Count > 0)
        {
            // Works on a copy of Mansion.Main.Formation: each new hero takes the first empty slot,
            // and the copy is sent only if a slot was filled. Once slots run out, later heroes are
            // added but not placed.
            string[] formation = new string[Mansion.Main.Formation.Length];
            for (int ii = 0; ii < formation.Length; ii++)
            {
                formation[ii] = Mansion.Main.Formation[ii];
            }
            bool changeformation = false;
            for (int ii = 0; ii < data.HeroList.Count; ii++)
            {
                Mansion.Main.AddHero(data.HeroList[ii]);
                for (int jj = 0; jj < formation.Length; jj++)
                {
                    if (formation[jj].Equals(string.Empty))
                    {
                        changeformation = true;
                        formation[jj] = data.HeroList[ii].name;
                        break;
                    }
                }
            }
            if (changeformation)
            {
                CharacterMsg.Instance().SubmitSaveFormation(formation,null);
            }
        }
    }
}
