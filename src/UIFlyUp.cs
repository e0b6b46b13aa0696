/*
 * Spawns a floating label under a holder and animates it on unscaled time: CreateAndAttachBonus
 * builds the object with its Text, an optional Image child and the starting state, and Update
 * waits out the delay, raises the label and fades the text's alpha, then destroys it. SetVisible
 * switches text and icon together so a delayed label stays hidden until it flies.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A floating bonus text, with an optional icon, that rises over its holder and fades out, then
/// destroys itself.
/// </summary>
public class UIFlyUp : MonoBehaviour
{
    private const float FLY_TIME = 1f;
    private const float FLY_DISTANCE = 150f;

    private Text m_text;
    private Image m_icon;
    private Color m_color;
    private Vector3 m_startPosition;
    private float m_delay;
    private float m_elapsed;

    /// <summary>
    /// Creates the fly-up under the holder, moved by offset. It stays hidden for delay seconds of
    /// real time, then flies.
    /// </summary>
    public static void CreateAndAttachBonus(string text, GameObject holder, Color color, float delay = 0f, Vector3 offset = default(Vector3), Sprite icon = null)
    {
        if (holder == null)
        {
            return;
        }

        GameObject flyUpGO = new GameObject();
        flyUpGO.name = "UIFlyUp";
        Alvedex.UIUtil.AttachChild(holder, flyUpGO, false);
        flyUpGO.transform.localPosition = offset;

        UIFlyUp flyUp = flyUpGO.AddComponent<UIFlyUp>();
        flyUp.m_color = color;
        // Update rebuilds localPosition from this base each frame, so an offset of (0,20,0) ends
        // at (0,170,0).
        flyUp.m_startPosition = offset;
        flyUp.m_delay = delay;

        flyUp.m_text = flyUpGO.AddComponent<Text>();
        flyUp.m_text.text = text;
        flyUp.m_text.color = color;

        if (icon != null)
        {
            GameObject iconGO = new GameObject();
            iconGO.name = "Icon";
            Alvedex.UIUtil.AttachChild(flyUpGO, iconGO, false);
            flyUp.m_icon = iconGO.AddComponent<Image>();
            flyUp.m_icon.sprite = icon;
        }

        flyUp.SetVisible(delay <= 0f);
    }

    private void Update()
    {
        // The frame that ends the delay also counts toward the flight, because control falls
        // through to the elapsed-time step below.
        if (m_delay > 0f)
        {
            m_delay -= Time.unscaledDeltaTime;
            if (m_delay > 0f)
            {
                return;
            }
            SetVisible(true);
        }

        m_elapsed += Time.unscaledDeltaTime;
        // t is clamped at 1. For example, 0.4 s elapsed gives t 0.4, which puts the label 60 units
        // up at 60% of its starting alpha.
        float t = (m_elapsed < FLY_TIME) ? m_elapsed / FLY_TIME : 1f;

        transform.localPosition = m_startPosition + new Vector3(0f, FLY_DISTANCE * t, 0f);
        Color color = m_color;
        color.a = m_color.a * (1f - t);
        m_text.color = color;

        if (t >= 1f)
        {
            Destroy(gameObject);
        }
    }

    private void SetVisible(bool visible)
    {
        m_text.enabled = visible;
        if (m_icon != null)
        {
            m_icon.enabled = visible;
        }
    }
}
