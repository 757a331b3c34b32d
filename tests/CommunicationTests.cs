// Tests of mail, friends, chat, announcements, gifts, achievements and sign-in,
// through their screens against the game server stand-in.
using System.Linq;
using UnityEngine;
using Xunit;

public class CommunicationTests
{
    /// <summary>A new child object of the owner with a component of type T.</summary>
    internal static T Part<T>(Component owner, string name) where T : Component
    {
        GameObject go = new GameObject(name);
        // Parenting under the owner keeps the part inside the owner's hierarchy, so the owner's
        // child queries reach it and it is found by its name below the owner.
        go.transform.parent = owner.transform;
        return go.AddComponent<T>();
    }

    static T Screen<T>() where T : Component
    {
        // Each call makes a new root object named after the component type, so two screens of one
        // type never share an object.
        return new GameObject(typeof(T).Name).AddComponent<T>();
    }

    static string LastMessage()
    {
        // Message boxes are children of the shared UIShowMsgError object; the last one found is
        // taken as the newest, and null comes back when none is shown, so a poll on the text
        // simply keeps waiting.
        Msgbx[] boxes = UIShowMsgError.Instance.GetComponentsInChildren<Msgbx>();
        return boxes.Length == 0 ? null : boxes[boxes.Length - 1].Msg.text;
    }

    /// <summary>Logs in again as a player that the server already keeps.</summary>
    static void Relogin(string account)
    {
        // The server is booted again before the login, and the wait ends only when the Lobby level
        // is loaded, so the next screen is built against the new session and not the one before.
        Servers.Boot();
        Servers.Login(account);
        Engine.Until(() => Application.loadedLevelName == "Lobby", "the lobby");
    }

    [Fact]
    public void MailIsSentListedReadAndDeletedAndItsGiftTaken()
    {
        // The recipient exists only on the server here, and the client logs in as the sender; the
        // recipient's server-side record is what the later asserts read.
        GameServer.Player to = Servers.Game.CreatePlayer("mailto", "pw", "mailto");
        Servers.LoggedIn("mailfrom");
        UIEmail compose = Screen<UIEmail>();
        compose.LbSenderName = Part<UILabel>(compose, "Name");
        compose.LbContext = Part<UILabel>(compose, "Context");
        compose.LbSenderName.text = "mailto";
        compose.LbContext.text = "晚上一起喝酒";
        // Send reads the recipient and the text from the two labels just set, so both must be
        // filled before the message.
        compose.gameObject.SendMessage("Send");
        // The send counts as done only when the success text appears as the newest message box.
        Engine.Until(() => LastMessage() == "发送成功!", "the sent mail");

        // The second half reads the inbox as the recipient, so the client now holds the
        // recipient's mansion.
        Relogin("mailto");
        UIEmailList list = Screen<UIEmailList>();
        list.GridSystem = Part<UIGrid>(list, "GridSystem");
        list.GridUser = Part<UIGrid>(list, "GridUser");
        list.PrefabEmailSystem = EngineLoop.Prefab("System").AddComponent<UIEmail>();
        list.PrefabEmailUser = EngineLoop.Prefab("User").AddComponent<UIEmail>();
        list.ShowEmailSystem = Part<UIEmail>(list, "ShowSystem");
        list.ShowEmailSystem.GridGift = Part<UIGrid>(list.ShowEmailSystem, "Gifts");
        list.ShowEmailSystem.PrefabGift = EngineLoop.Prefab("Gift").AddComponent<UIGiftData>();
        list.ShowEmailUser = Part<UIEmail>(list, "ShowUser");
        list.ShowEmailUser.LbContext = Part<UILabel>(list.ShowEmailUser, "Context");
        // UIUpdateEvent is created here alongside the list screen, before the mail poll below is
        // waited on.
        Screen<UIUpdateEvent>();
        Engine.Frames(1);
        // After one frame the user grid already holds the one mail from the sender, while the
        // system grid is still empty until the poll arrives.
        Assert.Equal(1, list.GridUser.transform.childCount);

        // The poll brings the game's welcome mail, with its gifts, and the system broadcasts.
        Engine.Until(() => list.GridSystem.transform.childCount == 1, "the mail poll");
        Assert.Equal(2, Mansion.Main.EmailList.Count);
        Assert.Equal(2u, Mansion.Main.unreadedEmailCount);
        Assert.NotEmpty(CommunicationMsg.Instance().BroadcastSystemList);

        // Opening the user mail shows its text and marks it read on the server's copy of that
        // player, found by its sender's name.
        list.GridUser.transform.GetChild(0).gameObject.SendMessage("ShowContext");
        Engine.Until(() => list.ShowEmailUser.LbContext.text == "晚上一起喝酒", "the mail's text");
        Assert.True(to.Mansion.EmailList.Single(m => m.senderName == "mailfrom").hasRead);

        list.GridSystem.transform.GetChild(0).gameObject.SendMessage("ShowContext");
        Transform gifts = list.ShowEmailSystem.GridGift.transform;
        // The welcome mail carries two gifts, so two gift rows appear in the shown mail's grid.
        Engine.Until(() => gifts.childCount == 2, "the mail's gifts");
        ulong money = Mansion.Main.money;
        // Taking the first gift removes its row, leaving one, and adds 500 money both on the
        // client and on the server's copy of the player.
        gifts.GetChild(0).gameObject.SendMessage("RecieveEmailGift");
        Engine.Until(() => gifts.childCount == 1, "the gift taken");
        Assert.Equal(money + 500, Mansion.Main.money);
        Assert.Equal(money + 500, to.Mansion.money);

        // Deleting hides the row but leaves it in the grid, so GetChild(0) still finds it; the
        // client list and the server's list both drop to one mail.
        list.GridUser.transform.GetChild(0).gameObject.SendMessage("Delete");
        Engine.Until(() => Mansion.Main.EmailList.Count == 1, "the deleted mail");
        Assert.False(list.GridUser.transform.GetChild(0).gameObject.activeSelf);
        Assert.Single(to.Mansion.EmailList);
    }

    [Fact]
    public void FriendsAreShownFoundAddedAndTheirCorpsShown()
    {
        Servers.Game.CreatePlayer("friendb", "pw", "friendb");
        // CreatePlayer returns the player, so friendc is put into frienda's server-side friend
        // list before the login that loads it.
        Servers.Game.CreatePlayer("frienda", "pw", "frienda").Mansion.FriendsList.Add("friendc");
        GameServer.Player player = Servers.Game.Players["frienda"];
        Relogin("frienda");
        UIFriendMgr mgr = Screen<UIFriendMgr>();
        mgr.Grid = Part<UIGrid>(mgr, "Grid");
        mgr.GridRand = Part<UIGrid>(mgr, "GridRand");
        mgr.PrefabFriend = EngineLoop.Prefab("Friend").AddComponent<UIFriend>();
        mgr.LbFindFriend = Part<UILabel>(mgr, "Find");
        Engine.Frames(1);
        // Friend rows are named after the friend, so after one frame the first row of the friend
        // grid is friendc.
        Assert.Equal("friendc", mgr.Grid.transform.GetChild(0).name);

        mgr.gameObject.SendMessage("RandFriends");
        Engine.Until(() => mgr.GridRand.transform.childCount > 0, "some players");
        // The random players exclude the player itself and anyone already a friend.
        Assert.DoesNotContain("frienda", mgr.RandFriendsList);
        Assert.DoesNotContain("friendc", mgr.RandFriendsList);

        mgr.LbFindFriend.text = "friendb";
        mgr.gameObject.SendMessage("FindFriend");
        // Finding by the name in the label replaces the random list with exactly the one player
        // found.
        Engine.Until(() => mgr.RandFriendsList.SetEquals(new[] { "friendb" }), "the player found");
        mgr.GridRand.transform.FindChild("friendb").gameObject.SendMessage("AddFriend");
        Engine.Until(() => Mansion.Main.FriendsList.Contains("friendb"), "the new friend");
        Assert.Contains("friendb", player.Mansion.FriendsList);
        // The row is looked up by name in the random grid; adding the friend updates both friend
        // lists and empties the random list.
        Assert.Empty(mgr.RandFriendsList);

        mgr.Grid.transform.FindChild("friendb").gameObject.SendMessage("Race");
        // The same row name now exists in the friend grid, and Race there loads that friend's
        // corps into the static sFriendCorps.
        Engine.Until(() => UICorpsRank.sFriendCorps != null && UICorpsRank.sFriendCorps.Name == "friendb", "the friend's corps");
    }

    static UIChatInput Chat()
    {
        UIChatInput chat = Screen<UIChatInput>();
        // The input sits on the chat object itself, and the line label hangs under the chat object
        // as the text list's label.
        chat.mInput = chat.gameObject.AddComponent<UIInput>();
        chat.TextList = Part<UITextList>(chat, "Lines");
        chat.TextList.textLabel = Part<UILabel>(chat, "Text");
        return chat;
    }

    [Fact]
    public void ChatLinesPassBetweenPlayersAndBroadcastsScroll()
    {
        Servers.LoggedIn("chatb");
        UIChatInput chat = Chat();
        chat.mInput.text = "大家好";
        chat.gameObject.SendMessage("OnSubmit");
        // Own lines end with the text after the own-line prefix, written with a space after the
        // colon.
        Engine.Until(() => chat.TextList.textLabel.text.EndsWith("我: 大家好"), "the own line");

        // A second login switches the client to chata, so the line sent by chatb now arrives as
        // another player's line.
        Servers.LoggedIn("chata");
        chat = Chat();
        UIBroadcast broadcast = Screen<UIBroadcast>();
        broadcast.LbBroadcast = Part<UILabel>(broadcast, "Text");
        broadcast.TwPosition = broadcast.gameObject.AddComponent<TweenPosition>();
        // The broadcast request is sent directly rather than through a screen.
        CommunicationMsg.Instance().SubmitGetBroadcastSystem();
        // The chat input polls every five seconds.
        Engine.Until(() => chat.TextList.textLabel.text.EndsWith("chatb:大家好"), "the other player's line");
        // The label holds only one broadcast, so the check asks only that it is one of the
        // server's system broadcasts.
        Assert.Contains(broadcast.LbBroadcast.text, GameServer.CommunicationData.Records.SystemBroadcasts);
    }

    static GameObject Button(Component owner, string name)
    {
        // A sprite part serves as a button whose activeSelf the tests read as shown or hidden.
        return Part<UISprite>(owner, name).gameObject;
    }

    [Fact]
    public void AnnouncementsAreShown()
    {
        Servers.LoggedIn("notice");
        // The two announcement lists are static, so they are emptied here; otherwise an earlier
        // test's lists would show the panel at once.
        UIAnnouncementMgr.sListActivites.Clear();
        UIAnnouncementMgr.sListSystem.Clear();
        UIAnnouncementMgr mgr = Screen<UIAnnouncementMgr>();
        mgr.AnnouncementObj = Button(mgr, "Panel");
        mgr.AnnouncementSystem = Part<UILabel>(mgr, "System");
        mgr.AnnouncementActivites = Part<UILabel>(mgr, "Activities");
        Engine.Frames(1);
        // Hidden at the start, unless the reply came within that frame.
        Assert.Equal(UIAnnouncementMgr.sListSystem.Count > 0, mgr.AnnouncementObj.activeSelf);
        Engine.Until(() => mgr.AnnouncementObj.activeSelf, "the announcements");
        // Each label shows the first value of the matching server record.
        Assert.Equal(GameServer.CommunicationData.Records.System.Values.First(), mgr.AnnouncementSystem.text);
        Assert.Equal(GameServer.CommunicationData.Records.Activities.Values.First(), mgr.AnnouncementActivites.text);
    }

    [Fact]
    public void AGiftOfAPlanAndAGiftCodeAreTaken()
    {
        GameServer.Player player = Servers.LoggedIn("gifts");
        // The static plan list is cleared, so the plans come from the request below and not from
        // an earlier test.
        GiftPlan.GiftPlanList.Clear();
        UIGiftPlan plan = Screen<UIGiftPlan>();
        plan.PlanType = GiftPlan.PLAN_TYPE.冲级;
        // The plan reads exactly two gift entries, and each one needs both of its buttons before
        // the plans arrive.
        plan.Gifts = new[] { Part<UIGiftData>(plan, "1"), Part<UIGiftData>(plan, "2") };
        foreach (UIGiftData g in plan.Gifts)
        {
            g.BtnRecieve = Button(g, "Recieve");
            g.BtnHasRecieved = Button(g, "HasRecieved");
        }
        plan.gameObject.SendMessage("GetGiftPlan");
        Engine.Until(() => plan.Gifts[1].InstData != null, "the gift plans");
        // One frame more after the data lands lets the gift entries set their buttons.
        Engine.Frames(1);
        Assert.True(plan.Gifts[0].BtnRecieve.activeSelf);
        // For this plan type the first gift can be taken and the second cannot.
        Assert.False(plan.Gifts[1].BtnRecieve.activeSelf);

        ulong money = Mansion.Main.money;
        // Taking the first gift flags it received, shows its received button, and adds 1000 money
        // both on the client and on the server.
        plan.Gifts[0].gameObject.SendMessage("Recieve");
        Engine.Until(() => plan.Gifts[0].InstData.hasRecieve, "the gift");
        Engine.Frames(1);
        Assert.True(plan.Gifts[0].BtnHasRecieved.activeSelf);
        Assert.Equal(money + 1000, Mansion.Main.money);
        Assert.Equal(money + 1000, player.Mansion.money);

        UICdkey cdkey = Screen<UICdkey>();
        cdkey.LbCdkey = Part<UILabel>(cdkey, "Code");
        cdkey.LbCdkey.text = "MM2014";
        ulong gold = Mansion.Main.gold;
        // The code is submitted by a click on the screen, as NGUI would send it, and it adds 100
        // gold on both sides.
        UICamera.Click(cdkey.gameObject);
        Engine.Until(() => Mansion.Main.gold == gold + 100, "the code's gift");
        Assert.Equal(gold + 100, player.Mansion.gold);
    }

    [Fact]
    public void AnAchievementTierIsClaimed()
    {
        GameServer.Player player = Servers.LoggedIn("achiever");
        // The server keeps achievements in a list indexed by the type's integer value, so this is
        // that one achievement on the server.
        AchievementInfo.AchievementInst kept = player.Achievements.achievementList[(int)AchievementInfo.ACHIEVEMENT_TYPE.富丽堂皇];
        // Raising the server-side value before the screen asks makes the first tier claimable once
        // the list arrives.
        kept.value = 3;
        UIAchievementList list = Screen<UIAchievementList>();
        list.Grid = Part<UIGrid>(list, "Grid");
        list.PrefabAchievement = EngineLoop.Prefab("Achievement").AddComponent<UIAchievement>();
        list.PrefabAchievement.LbReward = Part<UILabel>(list.PrefabAchievement, "Reward");
        list.PrefabAchievement.BtnGetReward = Button(list.PrefabAchievement, "Get");
        Engine.Until(() => list.Grid.transform.childCount == 10, "the achievements");
        // Exactly one row matches the kept type among the ten rows.
        UIAchievement row = list.Grid.GetComponentsInChildren<UIAchievement>().Single(a => a.InstData.type == kept.type);
        Engine.Frames(1);
        // Before the claim the first tier shows a reward of 10 and its button is shown.
        Assert.Equal("10", row.LbReward.text);
        Assert.True(row.BtnGetReward.activeSelf);

        ulong gold = Mansion.Main.gold;
        row.gameObject.SendMessage("GetReward");
        // Claiming sets the first completion flag on both sides, moves the shown reward to the
        // next tier's 20, hides the button and adds the 10 gold.
        Engine.Until(() => row.InstData.completeFlags[0] == 1, "the claimed tier");
        Engine.Frames(1);
        Assert.Equal("20", row.LbReward.text);
        Assert.False(row.BtnGetReward.activeSelf);
        Assert.Equal(gold + 10, Mansion.Main.gold);
        Assert.Equal(gold + 10, player.Mansion.gold);
        Assert.Equal(1, kept.completeFlags[0]);
    }

    [Fact]
    public void TodayAndASignInStreakAreRewarded()
    {
        GameServer.Player player = Servers.LoggedIn("signer");
        // The static sign-in data is reset to null so the wait below sees the reply to this login.
        SignInData.InstData = null;
        UISignInData screen = Screen<UISignInData>();
        // The two streak rewards are named 3 and 7; only the first is checked here.
        screen.SignInAchievements = new[] { Part<UISignInAchievement>(screen, "3"), Part<UISignInAchievement>(screen, "7") };
        foreach (UISignInAchievement a in screen.SignInAchievements)
        {
            a.BtnRecieve = Button(a, "Recieve");
        }
        UISignInDay today = Part<UISignInDay>(screen, "Today");
        // The day view is set to today's weekday, so its reward is today's.
        today.WeekDay = System.DateTime.Today.DayOfWeek;
        today.BtnHasRecieved = Button(today, "HasRecieved");
        Engine.Until(() => SignInData.InstData != null, "the sign-in data");
        Engine.Frames(1);
        Assert.False(today.BtnHasRecieved.activeSelf);
        // Before signing in, today is not received and the three-day reward cannot be taken.
        Assert.False(screen.SignInAchievements[0].BtnRecieve.activeSelf);

        // Signed in on the two days before.
        player.SignIn.signInContinuousNum = 2;
        // With the last sign-in yesterday, today continues the streak: 2 becomes 3.
        player.SignIn.lastSignIn = System.DateTime.Today.AddDays(-1);
        today.gameObject.SendMessage("GetReward");
        Engine.Until(() => SignInData.InstData.signInContinuousNum == 3, "today's reward");
        Engine.Frames(1);
        Assert.True(today.BtnHasRecieved.activeSelf);
        Assert.True(player.SignIn.IsSignInOfDay(today.WeekDay));
        // The reward's kind and amount are not asserted; only the sum of money, pills and gold
        // must match between client and server.
        Assert.Equal(player.Mansion.money + player.Mansion.expPill + player.Mansion.gold, Mansion.Main.money + Mansion.Main.expPill + Mansion.Main.gold);

        ulong gold = Mansion.Main.gold;
        // A streak of 3 makes the first streak reward claimable; taking it adds 30 gold on both
        // sides and hides its button.
        Assert.True(screen.SignInAchievements[0].BtnRecieve.activeSelf);
        screen.SignInAchievements[0].gameObject.SendMessage("GetReward");
        Engine.Until(() => Mansion.Main.gold == gold + 30, "the streak's reward");
        Engine.Frames(1);
        Assert.False(screen.SignInAchievements[0].BtnRecieve.activeSelf);
        Assert.Equal(gold + 30, player.Mansion.gold);
    }

    [Fact]
    public void RefusedRequestsLeaveTheStateAsItWas()
    {
        GameServer.Player player = Servers.LoggedIn("refused");
        CommunicationMsg msg = CommunicationMsg.Instance();
        msg.SubmitGetGiftCdkey("HELLO");
        // The starting money is read after the submit, which relies on the reply being applied
        // later by polling, giving the +2000 below.
        ulong money = Mansion.Main.money;
        Engine.Until(() => Mansion.Main.money == money + 2000, "the code's gift");
        ulong total = Mansion.Main.money + Mansion.Main.expPill + Mansion.Main.gold;
        // Today's reward is taken once here, so asking again later can be refused.
        msg.SubmitRecieveRewardOfDay();
        Engine.Until(() => Mansion.Main.money + Mansion.Main.expPill + Mansion.Main.gold > total, "today's reward");
        ulong gold = Mansion.Main.gold;
        money = Mansion.Main.money;

        // Each request is paired with the error code that the message box must show for it.
        var refused = new (System.Action submit, uint code)[]
        {
            (() => msg.SubmitGetGiftCdkey("HELLO"), 9098u),
            (() => msg.SubmitGetGiftCdkey("NOSUCHCODE"), 9096u),
            (() => msg.SubmitRecieveRewardOfDay(), 9091u),
            (() => msg.SubmitAchievementComplete(AchievementInfo.ACHIEVEMENT_TYPE.采金专家), 9056u),
            (() => msg.SubmitAddFriend("nobody"), 9093u),
            (() => msg.SubmitSendEmail("nobody", "hi"), 9041u),
        };
        foreach (var r in refused)
        {
            r.submit();
            // The wait compares the newest message box with the text that NetMsgError gives for
            // the expected code.
            Engine.Until(() => LastMessage() == NetMsgError.Instance().GetError(r.code), "refusal " + r.code);
            // All boxes are destroyed after each refusal, so the next wait cannot match a box that
            // is already shown.
            foreach (Msgbx box in UIShowMsgError.Instance.GetComponentsInChildren<Msgbx>())
            {
                Object.DestroyImmediate(box.gameObject);
            }
        }
        // After all six refusals, money, gold and both friend lists are unchanged on both sides.
        Assert.Equal(money, Mansion.Main.money);
        Assert.Equal(gold, Mansion.Main.gold);
        Assert.Equal(gold, player.Mansion.gold);
        Assert.Empty(Mansion.Main.FriendsList);
        Assert.Empty(player.Mansion.FriendsList);
    }
}
