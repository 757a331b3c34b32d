/*
 * Two settings tests each reset the engine, build the component's objects by hand, run one frame
 * so the components start, then click or change a field and check the results.
 */
using UnityEngine;
using Xunit;

/// <summary>Settings.</summary>
public class SettingsTests
{
    [Fact]
    public void SoundMuteClickTurnsTheListenerOffAndBackOn()
    {
        Engine.Reset();
        AudioListener listener = new GameObject("Main Camera").AddComponent<AudioListener>();
        GameObject button = new GameObject("SoundMute");
        UISoundMute mute = button.AddComponent<UISoundMute>();
        mute.OpenSound = new GameObject("OpenSound");
        mute.CloseSound = new GameObject("CloseSound");
        // After the first frame, with sound on, OpenSound is already hidden.
        Engine.Frames(1);
        Assert.False(mute.OpenSound.activeSelf);

        // Each click toggles: the first turns the listener off and shows OpenSound, the second
        // turns it back on.
        UICamera.Click(button);
        Assert.False(listener.enabled);
        Assert.True(mute.OpenSound.activeSelf);
        Assert.False(mute.CloseSound.activeSelf);

        UICamera.Click(button);
        Assert.True(listener.enabled);
        Assert.False(mute.OpenSound.activeSelf);
    }

    [Fact]
    public void EffectQualityShowsItsGradesEffectAndTheBackgroundMusicTakesItsClip()
    {
        Engine.Reset();
        UIPlayFxQuality fx = new GameObject("Fx").AddComponent<UIPlayFxQuality>();
        fx.FxAnthor = new GameObject("Anchor").transform;
        fx.FxQuality1 = EngineLoop.Prefab("Fx1");
        fx.FxQuality2 = EngineLoop.Prefab("Fx2");
        // Grade 2 picks FxQuality2, which is instantiated under the anchor as "Fx2(Clone)".
        fx.QualityGarde = 2;
        Engine.Frames(1);
        Transform shown = fx.FxAnthor.GetChild(0);
        Assert.Equal("Fx2(Clone)", shown.name);
        Assert.True(shown.gameObject.activeSelf);
        // Dropping to grade 0 hides the shown effect instead of destroying it, so the anchor still
        // has one child.
        fx.QualityGarde = 0;
        Engine.Frames(1);
        Assert.False(shown.gameObject.activeSelf);
        Assert.Equal(1, fx.FxAnthor.childCount);

        // The music object exists before the frame, so after it its AudioSource carries the
        // assigned clip.
        GameObject music = new GameObject("AuidoBg");
        UIBackupSound sound = new GameObject("Sound").AddComponent<UIBackupSound>();
        sound.BackupSound = new AudioClip();
        Engine.Frames(1);
        Assert.Same(sound.BackupSound, music.GetComponent<AudioSource>().clip);
    }
}
