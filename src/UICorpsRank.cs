/*
 * Screen for choosing an opponent in team battles, showing either the ranking list or one friend's
 * corps depending on whether the static sFriendCorps is set in Start. Update rebuilds the player's
 * own CorpsRank when Mansion.Main.corpsData is replaced, and pushes ranking entries and the friend
 * corps into grid components, which redraw when their entry changes. StartRace and StartRaceFriend
 * pair the player's corps with the chosen opponent and hand both to CorpsRaceMgr. sLastFriendCorps
 * outlives OnDestroy, so coming back here after a friend race reopens the friend view.
 */
using UnityEngine;

[AddComponentMenu("MM/ShareUI/CorpsRank")]
public class UICorpsRank : MonoBehaviour
{
	/// <summary>
	/// Start moves this into sFriendCorps once, and only when sFriendCorps is null, then clears it.
	/// </summary>
	public static CorpsRank sLastFriendCorps = null;
	public static UICorpsRank Instance;
	public static CorpsRank sFriendCorps = null;
	public UICorpsRankGird SelfCorps;
	public UICorpsRankGird FriendCorps;
	/// <summary>
	/// Grid i shows Ranking[i] and Rank10Grids[i] shows Rank10[i], so those arrays must be at least
	/// as long as the grids.
	/// </summary>
	public UICorpsRankGird[] RankGrids = new UICorpsRankGird[5];
	public UICorpsRankGird[] Rank10Grids = new UICorpsRankGird[10];
	public GameObject CorpsOption;
	public GameObject CorpsRanking;
	public GameObject CorpsFriend;
	private CorpsRank mSelfRank;

	private void Awake()
	{
		Instance = this;
	}
	
	private void OnDestroy()
	{
		Instance = null;
		sFriendCorps = null;
	}

	// Use this for initialization
	void Start()
	{
		if (sFriendCorps == null && sLastFriendCorps != null)
		{
			sFriendCorps = sLastFriendCorps;
			sLastFriendCorps = null;
		}

		if (sFriendCorps != null)
		{	//交换两个界面.排名界面变成次级界面
			if (CorpsRanking != null && CorpsRanking.activeInHierarchy)
			{
				CorpsRanking.SetActive(false);
			}

			if (CorpsFriend != null && !CorpsFriend.activeInHierarchy)
			{
				CorpsFriend.SetActive(true);
			}
		}
		else
		{
			if (CorpsRanking != null && !CorpsRanking.activeInHierarchy)
			{
				CorpsRanking.SetActive(true);
			}

			if (CorpsFriend != null && CorpsFriend.activeInHierarchy)
			{
				CorpsFriend.SetActive(false);
			}

			// An empty first ranking entry is taken to mean the list has not been fetched yet, so
			// it is requested.
			if (Mansion.Main.corpsData.Ranking[0] == null)
			{
				FightMsg.Instance().SubmitPVPRaceList();
			}
		}

		// Corps changes are saved when this screen starts; ShowOption stores the current corps for
		// that save.
		if (UICorpsOption.NewCorpsData != null)
		{
			CharacterMsg.Instance().SubmitSaveCorps(UICorpsOption.NewCorpsData);
			UICorpsOption.NewCorpsData = null;
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		if (SelfCorps != null)
		{
			// Compared by reference, so a replaced corpsData object triggers a rebuild, but edits
			// made inside the same object do not.
			if (mSelfRank == null || mSelfRank.Corps != Mansion.Main.corpsData)
			{
				mSelfRank = new CorpsRank();
				mSelfRank.Name = Mansion.Main.name;
				mSelfRank.Lv = Mansion.Main.lv;
				mSelfRank.Corps = Mansion.Main.corpsData;
				SelfCorps.InstCorpsRank = mSelfRank;
			}
		}

		UpdateGrid();
		UpdateFriendCorps();
	}

	private void Close()
	{
		// Returns to the scene matching the current view.
		if (sFriendCorps == null)
		{
			UILoading.Instance.LoadScene("Lobby");
		}
		else
		{
			UILoading.Instance.LoadScene("haoyou");
		}
	}

	public void UpdateGrid()
	{
		// The ranking grids are left untouched in the friend view.
		if (sFriendCorps != null)
			return;

		for (int i = 0; i < RankGrids.Length; i++)
		{
			if (RankGrids[i] == null)
				continue;

			if (RankGrids[i].InstCorpsRank != Mansion.Main.corpsData.Ranking[i])
			{
				RankGrids[i].InstCorpsRank = Mansion.Main.corpsData.Ranking[i];
			}
		}

		for (int i = 0; i < Rank10Grids.Length; i++)
		{
			if (Rank10Grids[i] == null)
				continue;

			if (Rank10Grids[i].InstCorpsRank != Mansion.Main.corpsData.Rank10[i])
			{
				Rank10Grids[i].InstCorpsRank = Mansion.Main.corpsData.Rank10[i];
			}
		}
	}

	/// <summary>
	/// In the friend view the name is ignored and the friend is fought. Otherwise the first ranking
	/// grid whose corps name equals name is fought, and nothing happens if none matches. The player
	/// is always at index 0.
	/// </summary>
	public void StartRace(string name)
	{
		if (sFriendCorps != null)
		{
			CorpsRank[] corpsDatas = new CorpsRank[2];

			corpsDatas[0] = new CorpsRank();
			corpsDatas[0].Name = Mansion.Main.name;
			corpsDatas[0].Lv = Mansion.Main.lv;
			corpsDatas[0].Corps = Mansion.Main.corpsData;
			corpsDatas[1] = sFriendCorps;
			sLastFriendCorps = sFriendCorps;

			CorpsRaceMgr.Instance().Init(corpsDatas, CorpsRaceMgr.RACE_TYPE.FRIEND);
		}
		else
		{
			sLastFriendCorps = null;

			for (int i = 0; i < RankGrids.Length; i++)
			{
				if (RankGrids[i] == null)
					continue;

				if (RankGrids[i].InstCorpsRank != null && RankGrids[i].InstCorpsRank.Name.Equals(name))
				{
					CorpsRank[] corpsDatas = new CorpsRank[2];
					corpsDatas[0] = new CorpsRank();
					corpsDatas[0].Name = Mansion.Main.name;
					corpsDatas[0].Lv = Mansion.Main.lv;
					corpsDatas[0].Corps = Mansion.Main.corpsData;

					corpsDatas[1] = RankGrids[i].InstCorpsRank;
					CorpsRaceMgr.Instance().Init(corpsDatas, CorpsRaceMgr.RACE_TYPE.RANK);
					return;
				}
			}
		}
	}

	public void ShowOption()
	{
		UICorpsOption.NewCorpsData = Mansion.Main.corpsData;
	}

	private void UpdateFriendCorps()
	{
		if (FriendCorps == null || sFriendCorps == null)
			return;

		if (FriendCorps.InstCorpsRank == sFriendCorps)
			return;

		FriendCorps.InstCorpsRank = sFriendCorps;
	}

	public void StartRaceFriend()
	{
		if (sFriendCorps == null)
			return;

		CorpsRank[] corpsDatas = new CorpsRank[2];
		corpsDatas[0] = new CorpsRank();
		corpsDatas[0].Name = Mansion.Main.name;
		corpsDatas[0].Lv = Mansion.Main.lv;
		corpsDatas[0].Corps = Mansion.Main.corpsData;
		corpsDatas[1] = sFriendCorps;
		sLastFriendCorps = sFriendCorps;

		CorpsRaceMgr.Instance().Init(corpsDatas, CorpsRaceMgr.RACE_TYPE.FRIEND);
	}
	
	private void GetRank10()
	{
		FightMsg.Instance().SubmitPVPRaceRank10();
	}
}
