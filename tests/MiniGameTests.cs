// Tests of an offline mini-game played from its start button to its result, and its replay.
using UnityEngine;
using Xunit;

public class MiniGameTests
{
    /// <summary>
    /// Shares CommunicationTests' part builder, so both test classes wire parts under a root by
    /// name in the same way.
    /// </summary>
    static T Part<T>(GameObject owner, string name) where T : Component
    {
        return CommunicationTests.Part<T>(owner.transform, name);
    }

    static GameObject Part(GameObject owner, string name)
    {
        // Parts that only need a GameObject are built as a UISprite, and that sprite's object is
        // returned.
        return Part<UISprite>(owner, name).gameObject;
    }

    [Fact]
    public void TheFearGameIsWonThenReplayedAndLostOnTime()
    {
        Engine.Reset();
        new GameObject("Prison").AddComponent<UIPrison>();
        GameObject root = new GameObject("huoxing");
        huoxing_fear game = root.AddComponent<huoxing_fear>();
        game.shenzi1 = Part<UISlider>(root, "shenzi1");
        huoxing_push push = Part<huoxing_push>(root, "shenzi2");
        push.push1 = Part<UISlider>(root, "push1");
        push.push2 = Part<UIScrollBar>(root, "push2");
        game.shenzi2 = push.gameObject;
        game.fear1 = Part<UISlider>(root, "fear1");
        game.second = Part<UILabel>(root, "second");
        game.msecond = Part<UILabel>(root, "msecond");
        game.flash = Part(root, "flash");
        game.report = Part(root, "report");
        game.shibai = Part(root, "shibai");
        game.chenggong = Part(root, "chenggong");
        game.start_btn = Part(root, "start");
        huoxing_startbtn start = game.start_btn.AddComponent<huoxing_startbtn>();
        start.btn = game.start_btn;
        start.pingbi = Part(root, "pingbi");
        MiniGame_zailai again = Part<MiniGame_zailai>(game.report, "zailai");
        again.type = MiniGame_zailai.GameType.huoxing;
        again.mother = root;
        again.kaishi = game.start_btn;
        game.report.SetActive(false);
        // One frame lets the game's start-up code run. The fear meter then sits at its start value
        // of 0.18.
        Engine.Frames(1);
        Assert.Equal(0.18f, game.fear1.sliderValue, 3);

        // Pushing hard fills the fear meter before the ten seconds are over.
        UICamera.Click(game.start_btn);
        // Set right after the click. A rope value of 0.9 drives the fear meter up to 1, which ends
        // the round as a win.
        game.shenzi1.sliderValue = 0.9f;
        Engine.Until(() => game.report.activeSelf, "the result");
        Assert.True(game.chenggong.activeSelf);
        // A won round leaves the meter full.
        Assert.Equal(1f, game.fear1.sliderValue);

        // The replay button shows the start button again and puts the meter back to 0.18.
        UICamera.Click(again.gameObject);
        Assert.True(game.start_btn.activeSelf);
        Assert.Equal(0.18f, game.fear1.sliderValue, 3);
        // Hidden by hand so that the next wait only passes on a new result.
        game.report.SetActive(false);

        // Not pushing lets the meter sink until the time is over.
        UICamera.Click(game.start_btn);
        // With the rope at 0 the meter only sinks, so the round ends on the timer. The second
        // label then reads 0.
        game.shenzi1.sliderValue = 0f;
        Engine.Until(() => game.report.activeSelf, "the time-out");
        Assert.True(game.shibai.activeSelf);
        Assert.False(game.chenggong.activeSelf);
        Assert.Equal("0", game.second.text);
    }

    static string[] Titles(GameObject mask)
    {
        // Reads the title of each Msgbx found under the given object. The tapping game's outcomes
        // are read this way.
        return System.Array.ConvertAll(mask.GetComponentsInChildren<Msgbx>(), b => b.Title.text);
    }

    [Fact]
    public void TheTappingGameIsLostWithFewTapsAndWonWithFortyTwo()
    {
        Engine.Reset();
        GameObject box = EngineLoop.Prefab("MsgBox");
        Msgbx msgbx = box.AddComponent<Msgbx>();
        msgbx.Msg = Part<UILabel>(box, "Msg");
        msgbx.Title = Part<UILabel>(box, "Title");
        // Registered as the MessageBox resource, so the game's result boxes are built from this
        // prefab with their labels already wired.
        EngineLoop.Resource("MessageBox", box);
        GameObject mask = new GameObject("PanelMask");
        GameObject root = new GameObject("TestGame2");
        TestGame2 game = root.AddComponent<TestGame2>();
        game.Second = Part<UILabel>(root, "Second");
        game.Millisecond = Part<UILabel>(root, "Millisecond");
        GameObject begin = Part<BtnTestGame2>(root, "Begin").gameObject;
        testgame2click tap = Part<testgame2click>(root, "Tap");
        tap.ase = Part<TweenPosition>(root, "Ase");
        tap.head1 = Part<UISprite>(root, "Head");
        Engine.Frames(1);

        UICamera.Click(begin);
        // Twenty taps fall short, so the round only ends on the timer and shows a single lose box.
        for (int i = 0; i < 20; i++)
        {
            UICamera.Click(tap.gameObject);
        }
        Engine.Until(() => Titles(mask).Length > 0, "the time-out");
        Assert.Equal(new[] { "lose" }, Titles(mask));

        UICamera.Click(begin);
        // Forty-two taps win. The win box is checked without waiting, so it appears during the
        // taps. Contains is used because the earlier lose box may still be there.
        for (int i = 0; i < 42; i++)
        {
            UICamera.Click(tap.gameObject);
        }
        Assert.Contains("win", Titles(mask));
    }
}
