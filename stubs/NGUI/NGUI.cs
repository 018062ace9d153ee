// Stand-in for the NGUI widget kit (not rebuilt): the widgets, their values and events that the
// game's scripts use. Nothing is drawn; the touch and mouse events (OnClick, OnPress, OnHover,
// OnDrag, OnDoubleClick) are sent by the host to the widget under the pointer.
using System.Collections.Generic;
using UnityEngine;

public class EventDelegate
{
    public delegate void Callback();
    Callback callback;

    public static void Add(List<EventDelegate> list, Callback callback)
    {
        EventDelegate d = new EventDelegate();
        d.callback = callback;
        list.Add(d);
    }
    public static void Execute(List<EventDelegate> list)
    {
        foreach (EventDelegate d in list.ToArray()) d.callback();
    }
}

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
    public int width = 100;
    public int height = 100;
}

public class UILabel : UIWidget { public string text = ""; }
public class UISprite : UIWidget { public string spriteName = ""; }
public class UITexture : UIWidget { }

public class UIProgressBar : MonoBehaviour
{
    public static UIProgressBar current;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    float mValue = 1f;

    // A new value runs onChange with current set to this bar.
    public float value
    {
        get { return mValue; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (v == mValue) return;
            mValue = v;
            UIProgressBar before = current;
            current = this;
            EventDelegate.Execute(onChange);
            current = before;
        }
    }
}

public class UISlider : UIProgressBar
{
    public float sliderValue { get { return value; } set { this.value = value; } }
}

public class UIToggle : MonoBehaviour
{
    public static UIToggle current;
    static List<UIToggle> list = new List<UIToggle>();
    public int group;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    bool mIsActive;

    // Turning one toggle of a group on turns the others off; each change runs onChange.
    public bool value
    {
        get { return mIsActive; }
        set
        {
            if (value == mIsActive) return;
            if (value && group != 0)
                foreach (UIToggle other in list.ToArray())
                    if (other && other != this && other.group == group) other.value = false;
            mIsActive = value;
            UIToggle before = current;
            current = this;
            EventDelegate.Execute(onChange);
            current = before;
        }
    }
    public bool isChecked { get { return value; } set { this.value = value; } }

    void OnEnable() { list.Add(this); }
    void OnDisable() { list.Remove(this); }
    void OnClick() { if (enabled && (group == 0 || !value)) value = !value; }
}

public class UIGrid : MonoBehaviour
{
    public float cellHeight = 50f;
    public bool repositionNow;

    // Lays the active children out in a column on the next update.
    void Update()
    {
        if (!repositionNow) return;
        repositionNow = false;
        int row = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (child.gameObject.activeSelf) child.localPosition = new Vector3(0, -cellHeight * row++, 0);
        }
    }
}

public class UIScrollView : MonoBehaviour
{
    public void ResetPosition() { transform.localPosition = Vector3.zero; }
}

public class UIButtonMessage : MonoBehaviour
{
    public enum Trigger { OnClick, OnPress, OnRelease }

    public GameObject target;
    public string functionName;
    public Trigger trigger = Trigger.OnClick;

    void OnClick() { if (trigger == Trigger.OnClick) Send(); }
    // NGUI sends OnPress(true) when the widget is pressed and OnPress(false) when it is let go.
    void OnPress(bool isPressed) { if (trigger == (isPressed ? Trigger.OnPress : Trigger.OnRelease)) Send(); }

    void Send()
    {
        if (enabled) (target != null ? target : gameObject).SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
    }
}

public class UICamera : MonoBehaviour
{
    // The object under the pointer, as the host moves it.
    public static GameObject hoveredObject;
    public static bool IsHighlighted(GameObject go) { return hoveredObject == go; }
}
