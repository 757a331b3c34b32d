/*
 * Sets this scene's background music on the object named "AuidoBg", adding an AudioSource if it
 * has none. Playback restarts only when the clip differs, so the same music keeps playing across
 * scenes without starting over.
 */
using UnityEngine;

[AddComponentMenu("MM/ShareUI/BackupSound")]
public class UIBackupSound : MonoBehaviour
{
    public AudioClip BackupSound;

    // Use this for initialization
    void Start()
    {
        GameObject gobj = GameObject.Find("AuidoBg");
        
        if (gobj != null)
        {
            AudioSource music = gobj.GetComponent<AudioSource>();
            if (music == null)
            {
                music = gobj.AddComponent<AudioSource>();
            }
            if (music.clip != BackupSound)
            {
                music.clip = BackupSound;
                music.Play();
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
    }
}
