/*
 * Scrolls system broadcast messages one after another. Each time the position tween finishes,
 * TwFinish loads the next message and replays the tween. The static curNum index starts at -1;
 * Update starts the first cycle once the broadcast list has entries.
 */
using UnityEngine;

[AddComponentMenu("MM/ShareUI/Broadcast")]
public class UIBroadcast : MonoBehaviour
{
    public UILabel LbBroadcast;
    public TweenPosition TwPosition;

    static int curNum = -1;

    // Use this for initialization
    void Start()
    {
        if (TwPosition != null)
        {
            TwPosition.eventReceiver = this.gameObject;
            TwPosition.callWhenFinished = "TwFinish";
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (curNum == -1 && CommunicationMsg.Instance().BroadcastSystemList.Count > 0)
        {
            TwFinish();
        }
    }

    void TwFinish()
    {
        if (TwPosition == null)
        {
            return;
        }

        // The index wraps to 0. Example with three messages: -1, then 0, 1, 2, 0.
        if (++curNum >= CommunicationMsg.Instance().BroadcastSystemList.Count)
        {
            curNum = 0;
        }
        if (LbBroadcast != null)
        {
            LbBroadcast.text = CommunicationMsg.Instance().BroadcastSystemList[curNum];
        }
        // Resetting before playing restarts the tween from its start position on every message.
        TwPosition.Reset();
        TwPosition.Play(true);
    }
}
