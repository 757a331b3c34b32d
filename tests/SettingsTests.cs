using UnityEngine;
using Xunit;

/// <summary>J39: settings.</summary>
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
        Engine.Frames(1);
        Assert.False(mute.OpenSound.activeSelf);

        UICamera.Click(button);
        Assert.False(listener.enabled);
        Assert.True(mute.OpenSound.activeSelf);
        Assert.False(mute.CloseSound.activeSelf);

        UICamera.Click(button);
        Assert.True(listener.enabled);
        Assert.False(mute.OpenSound.activeSelf);
    }
}
