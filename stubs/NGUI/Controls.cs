// Stand-in for the NGUI widget kit: the event camera and the controls that answer its events
// (buttons, button messages, checkboxes, inputs, sliders, scroll bars, text lists).
// NGUI delivers its events by name with SendMessage: OnPress(bool), OnClick(), ...
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The event camera. Nothing is touched here: UICamera.Click delivers a click to an object the
/// way a touch would, and UICamera.Notify sends any event by name.
/// </summary>
public class UICamera : MonoBehaviour
{
    /// <summary>The event camera handling the current event.</summary>
    public static UICamera current;

    /// <summary>While set, the pressed object keeps the press when the touch moves off it.</summary>
    public bool stickyPress = true;

    /// <summary>Sends the message to the object if there is one; a missing receiver is no error.</summary>
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go != null)
        {
            go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Clicks the object as a touch does: OnPress(true), OnPress(false), then OnClick, each sent
    /// with SendMessage and no receiver required. An object a touch cannot reach gets nothing:
    /// an inactive one, one whose collider is off, or a button that is not isEnabled. While the
    /// events are sent, current is the first active event camera of the scene (or null).
    /// </summary>
    public static void Click(GameObject go)
    {
        if (go == null || !go.activeInHierarchy)
        {
            return;
        }
        Collider col = go.GetComponent<Collider>();
        UIButton button = go.GetComponent<UIButton>();
        if ((col != null && !col.enabled) || (button != null && !button.isEnabled))
        {
            return;
        }
        UICamera previous = current;
        current = Object.FindObjectOfType<UICamera>();
        try
        {
            Notify(go, "OnPress", true);
            Notify(go, "OnPress", false);
            Notify(go, "OnClick", null);
        }
        finally
        {
            current = previous;
        }
    }
}

/// <summary>A button that can be switched off: an off button takes no clicks (its collider is off).</summary>
public class UIButton : MonoBehaviour
{
    bool mEnabled = true;

    public bool isEnabled
    {
        get
        {
            Collider col = GetComponent<Collider>();
            return col != null ? col.enabled : mEnabled;
        }
        set
        {
            mEnabled = value;
            Collider col = GetComponent<Collider>();
            if (col != null)
            {
                col.enabled = value;
            }
        }
    }
}

/// <summary>On a click, sends functionName to target (or to its own object when target is null),
/// with the clicked object as the argument.</summary>
public class UIButtonMessage : MonoBehaviour
{
    public GameObject target;
    public string functionName;

    void OnClick()
    {
        if (!enabled || string.IsNullOrEmpty(functionName))
        {
            return;
        }
        GameObject receiver = target != null ? target : gameObject;
        receiver.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
    }
}

/// <summary>
/// A checkbox: a click toggles isChecked. With a radioButtonRoot it is a radio button: checking
/// it unchecks the other checkboxes under that root, and a click on a checked one does nothing.
/// </summary>
public class UICheckbox : MonoBehaviour
{
    public Transform radioButtonRoot;

    bool mChecked;

    public bool isChecked
    {
        get { return mChecked; }
        set
        {
            if (radioButtonRoot == null || value || !mChecked)
            {
                Set(value);
            }
        }
    }

    void OnClick()
    {
        if (enabled)
        {
            isChecked = !isChecked;
        }
    }

    void Set(bool state)
    {
        if (mChecked == state)
        {
            return;
        }
        if (state && radioButtonRoot != null)
        {
            foreach (UICheckbox cb in radioButtonRoot.GetComponentsInChildren<UICheckbox>(true))
            {
                if (cb != this && cb.radioButtonRoot == radioButtonRoot)
                {
                    cb.mChecked = false;
                }
            }
        }
        mChecked = state;
    }
}

/// <summary>A text input: it keeps its text and whether it is selected.</summary>
public class UIInput : MonoBehaviour
{
    string mText = "";

    public string text
    {
        get { return mText; }
        set { mText = value ?? ""; }
    }

    public bool selected { get; set; }
}

/// <summary>
/// A slider: it keeps sliderValue (0 to 1). When the value changes, functionName is sent to
/// eventReceiver with the new value.
/// </summary>
public class UISlider : MonoBehaviour
{
    public GameObject eventReceiver;
    public string functionName = "OnSliderChange";

    float mValue = 1f;

    public float sliderValue
    {
        get { return mValue; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (mValue != v)
            {
                mValue = v;
                if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
                {
                    eventReceiver.SendMessage(functionName, v, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }
}

/// <summary>A scroll bar: it keeps scrollValue (0 to 1).</summary>
public class UIScrollBar : MonoBehaviour
{
    float mScroll;

    public float scrollValue
    {
        get { return mScroll; }
        set { mScroll = Mathf.Clamp01(value); }
    }
}

/// <summary>A list of text lines shown by textLabel, one line each, the newest last.</summary>
public class UITextList : MonoBehaviour
{
    public UILabel textLabel;

    readonly List<string> mLines = new List<string>();

    public void Add(string text)
    {
        mLines.Add(text ?? "");
        UpdateLabel();
    }

    public void Clear()
    {
        mLines.Clear();
        UpdateLabel();
    }

    void UpdateLabel()
    {
        if (textLabel != null)
        {
            textLabel.text = string.Join("\n", mLines);
        }
    }
}
