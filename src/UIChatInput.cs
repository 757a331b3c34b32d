/*
 * Chat box: Enter focuses the input, a submit strips NGUI symbols and sends the text through
 * CommunicationMsg, and the broadcast list is polled every mUpdateChatTime seconds. Replies arrive
 * in OnSendChat, which appends new lines both to CommunicationMsg's cached BroadcastUserList and
 * to the TextList. The local "我: " echo is added after them, and only when the send succeeded.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[AddComponentMenu("MM/ShareUI/ChatInput")]
public class UIChatInput : MonoBehaviour 
{
    public static UIChatInput Instance;
    public UITextList TextList;
    public string NameColor = string.Empty;
    public string ChatColor = string.Empty;
    public UIInput mInput;

    /// <summary>
    /// Set by OnSubmit so that the Enter release that submitted a message does not reselect the
    /// input straight away.
    /// </summary>
    bool mIgnoreNextEnter = false;
    /// <summary>
    /// Local echo of the last sent line; it is held until OnSendChat runs, which clears it whether
    /// or not the send failed.
    /// </summary>
    string curChatText = string.Empty;
    float curUpdateChatTime = 0f;
    float mUpdateChatTime = 5f;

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
        if (mInput == null)
        {
            mInput = GetComponent<UIInput>();
        }

        if (TextList != null)
        {
            TextList.Clear();

            List<string> chatList = CommunicationMsg.Instance().BroadcastUserList;
            foreach (var item in chatList)
            {
                TextList.Add(item);
            }
        }
    }

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Return))
        {
            if (!mIgnoreNextEnter && !mInput.selected)
            {
                mInput.selected = true;
            }
            mIgnoreNextEnter = false;
        }

        // Accumulates frame time; once it passes 5 seconds it resets to zero and fetches new
        // broadcasts.
        curUpdateChatTime += Time.deltaTime;
        if (curUpdateChatTime > mUpdateChatTime)
        {
            curUpdateChatTime = 0f;
            CommunicationMsg.Instance().SubmitGetBroadcastUser();
        }
    }

    void OnSubmit()
    {
        curChatText = string.Empty;

        // It's a good idea to strip out all symbols as we don't want user input to alter colors, add new lines, etc.
		if (TextList != null)
		{
			string text = NGUITools.StripSymbols(mInput.text);

			if (!string.IsNullOrEmpty(text))
			{
				curChatText = "我: " + text;

            mInput.text = string.Empty;
            mInput.selected = false;
				CommunicationMsg.Instance().SubmitSendBroadcastUser(text);

            // Restarting the poll timer pushes the next periodic fetch a full interval past the
            // send.
            curUpdateChatTime = 0f;
			}
		}
        mIgnoreNextEnter = true;
    }

    public void OnSendChat(bool faild, List<string> chatList)
    {
        if (faild)
        {
            if (TextList != null)
            {
                TextList.Add("信息发送失败...");
            }
        }
        else
        {
            foreach (var item in chatList)
            {
                CommunicationMsg.Instance().BroadcastUserList.Add(item);

                if (TextList != null)
                {
                    TextList.Add(PaserChatText(item));
                }
            }

            if (!string.IsNullOrEmpty(curChatText))
            {
                CommunicationMsg.Instance().BroadcastUserList.Add(curChatText);

                if (TextList != null)
                {
                    TextList.Add(curChatText);
                }
            }
        }

        curChatText = string.Empty;
    }

    public void UpdateChatList()
    {
        CommunicationMsg.Instance().SubmitGetBroadcastUser();
    }

    string PaserChatText(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return string.Empty;
        }

        // Server lines are expected as prefix-name:message; the split keeps everything after the
        // first '-', so "7-Ann:hi-there" yields "Ann:hi-there", and a line without '-' renders as
        // an empty string.
        string[] textlist = text.Split(new char[] { '-' }, 2);
        if (textlist.Length < 2)
        {
            return string.Empty;
        }
        string tt = textlist[1];

        // The name part keeps the colon; if there is no colon, i is -1, the name is empty and the
        // whole text becomes the message.
        int i = tt.IndexOf(':');
        string name = tt.Substring(0, i + 1);
        string chat = tt.Substring(i + 1);

        if (!string.IsNullOrEmpty(NameColor))
        {
            // NGUI colour markup: NameColor "ff0000" turns "Ann:" into "[ff0000]Ann:[-]".
            name = "[" + NameColor + "]" + name + "[-]";
        }

        if (!string.IsNullOrEmpty(ChatColor))
        {
            chat = "[" + ChatColor + "]" + chat + "[-]";
        }

        chat = name + chat;

        return chat;
    }
}
