/*
 * Opens link with Application.OpenURL when the NGUI event chosen by trigger reaches this component
 * while it is enabled. Hover and press events fire on one edge only: OnMouseOver and OnPress on
 * true, OnMouseOut and OnRelease on false.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Interaction/Button Message")]
public class UIButtonMessageOpenLink : MonoBehaviour
{
	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
		OnDoubleClick,
	}

	public string link;
	public Trigger trigger = Trigger.OnClick;
	
	bool mStarted = false;
	bool mHighlighted = false;

	void Start () { mStarted = true; }

	void OnEnable ()
	{
		// The current hover state is re-sent only after Start has run and only if the button was
		// highlighted before being disabled. That way, a pointer that left in the meantime still
		// fires an OnMouseOut trigger.
		if (mStarted && mHighlighted)
			OnHover(UICamera.IsHighlighted(gameObject));
	}

    void OnHover(bool isOver)
    {
        if (enabled)
        {
            if ((isOver && trigger == Trigger.OnMouseOver) ||
                (!isOver && trigger == Trigger.OnMouseOut)) Send();
            mHighlighted = isOver;
        }
    }

    void OnPress(bool isPressed)
    {
        if (enabled)
        {
            if ((isPressed && trigger == Trigger.OnPress) ||
                (!isPressed && trigger == Trigger.OnRelease)) Send();
        }
    }

    void OnClick()
    {
        if (enabled && trigger == Trigger.OnClick) { Send(); }
    }

    void OnDoubleClick()
    {
        if (enabled && trigger == Trigger.OnDoubleClick) Send();
    }

    void Send()
    {
        // An empty link opens nothing.
        if (link != string.Empty)
        {
            Application.OpenURL(link);
        }
    }
}
