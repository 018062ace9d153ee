/*
 * On Awake, points this object's UIButtonMessage at the scene's OptionsManager GameObject. If
 * either one is missing, the button's target is left as it was.
 */
using UnityEngine;

public class SetOkButtonOptionsMenu : MonoBehaviour
{
    private UIButtonMessage OkButton;
    private OptionsManager optionsManager;

    void Awake()
    {
        OkButton = GetComponent<UIButtonMessage>();
        optionsManager = FindObjectOfType(typeof(OptionsManager)) as OptionsManager;

        if (OkButton != null && optionsManager != null)
        {
            OkButton.target = optionsManager.gameObject;
        }
    }

}
