/*
 * Lets a Button's interactable state switch a UITheme on the same object on and off. When the
 * button stops being interactable, the theme is disabled and the Image takes the serialized
 * disabled colour; when it becomes interactable again, the theme is re-enabled. Awake checks the
 * references and runs the same check once at once.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(UITheme))]
[RequireComponent(typeof(Image))]
public class OverrideUIThemeWhenButtonIsNotInteractable : MonoBehaviour
{
    [SerializeField]
    private Button button;
    [SerializeField]
    private Color disabledColor;

    private Image m_image;
    private UITheme m_uiTheme;

    private void Awake()
    {
        m_image = GetComponent<Image>();
        if (m_image == null)
        {
            Debug.LogError(gameObject.name + " does not have an Image.", gameObject);
        }

        m_uiTheme = GetComponent<UITheme>();
        if (m_uiTheme == null)
        {
            Debug.LogError(gameObject.name + " does not have a UITheme.", gameObject);
        }

        if (button == null)
        {
            Debug.LogError("Button is null.", gameObject);
        }

        Update();
    }

    private void Update()
    {
        // Nothing happens until the UserManager singleton exists and all three references are set.
        if (MonoBehaviourSingleton<UserManager>.instance != null && m_image != null && m_uiTheme != null && button != null)
        {
            if (button.interactable && !m_uiTheme.enabled)
            {
                m_uiTheme.enabled = true;
            }
            else if (!button.interactable && m_uiTheme.enabled)
            {
                m_uiTheme.enabled = false;
                m_image.color = disabledColor;
            }
        }
    }
}
