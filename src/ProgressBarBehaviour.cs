/*
 * Shows a value out of a maximum on an optional Slider and Text label, and can animate that value
 * toward a target. Setting currentValue or maxValue redraws at once. Setting tweenValue lets
 * Update move currentValue toward it with SmoothDamp each frame, optionally in whole steps,
 * notifying OnTweenListeners and redrawing at every step. Values are held within 0 to maxValue
 * while clampToMaxValue is set, and the label text comes from textFormatter when one is assigned.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// MonoBehaviour to manage displaying progress.
/// </summary>
public class ProgressBarBehaviour : MonoBehaviour
{
    public Image icon;
    public Image fill;
    public Slider slider;
    public Text label;

    public TextFormatDelegate textFormatter;
    public event OnTweenDelegate OnTweenListeners;

    public float smoothTime = 0.5f;
    public bool clampToMaxValue = true;

    /// <summary>
    /// float.MinValue means no tween is active; Update animates only when this is zero or more, so
    /// a negative target set with clamping off is never approached.
    /// </summary>
    private float m_tweenValue = float.MinValue;

    public Sprite iconSprite
    {
        get
        {
            return icon ? icon.sprite : null;
        }
        set
        {
            if (icon)
            {
                icon.sprite = value;
            }
        }
    }

    public Sprite fillSprite
    {
        get
        {
            return fill ? fill.sprite : null;
        }
        set
        {
            if (fill)
            {
                fill.sprite = value;
            }
        }
    }

    public bool wholeNumbers = true;

    public float currentValue
    {
        get
        {
            return m_currentValue;
        }
        set
        {
            if (m_currentValue != value)
            {
                m_currentValue = value;
                // A direct assignment cancels any running tween so the bar does not slide away
                // from the new value; the equality check above compares the value before clamping.
                m_tweenValue = float.MinValue;

                if (clampToMaxValue)
                {
                    // Keep values in established range.
                    m_currentValue = Mathf.Clamp(m_currentValue, 0, m_maxValue);
                }

                Refresh();
            }
        }
    }

    public float maxValue
    {
        get
        {
            return m_maxValue;
        }
        set
        {
            if (m_maxValue != value)
            {
                m_maxValue = value;
                Refresh();
            }
        }
    }

    public float tweenValue
    {
        get
        {
            return m_tweenValue;
        }
        set
        {
            if (clampToMaxValue)
            {
                // Keep values in established range.
                m_tweenValue = Mathf.Clamp(value, 0, m_maxValue);
            }
            else
            {
                m_tweenValue = value;
            }

            // Zeroing the SmoothDamp velocity starts each new tween from rest rather than carrying
            // over speed from the last one.
            m_dampVelocity = 0f;
        }
    }

    private float m_currentValue;
    private float m_maxValue;
    private float m_dampVelocity;
    private Color m_startColor;

    protected virtual void Awake()
    {
        if (slider)
        {
            slider.interactable = false;
            slider.minValue = 0;
            slider.maxValue = 1;
            // The 0 to 1 range set here is replaced by maxValue on the first Refresh.
            slider.wholeNumbers = wholeNumbers;
        }
    }

    protected virtual void Update()
    {
        if (m_tweenValue >= 0f && m_tweenValue != m_currentValue)
        {
            float smoothValue = Mathf.SmoothDamp(m_currentValue, m_tweenValue, ref m_dampVelocity, smoothTime);

            if (wholeNumbers)
            {
                // Force integers.
                if (m_tweenValue > m_currentValue)
                {
                    // Rounding up guarantees at least one whole unit per frame: going from 3
                    // toward 10, a smooth value of 3.4 becomes 4. Min keeps the value from passing
                    // the target, and the Floor branch below does the same when moving downward.
                    m_currentValue = Mathf.Min(Mathf.CeilToInt(smoothValue), m_tweenValue);
                }
                else
                {
                    m_currentValue = Mathf.Max(Mathf.FloorToInt(smoothValue), m_tweenValue);
                }
            }
            else
            {
                if (m_tweenValue > m_currentValue)
                {
                    m_currentValue = Mathf.Min(smoothValue, m_tweenValue);
                }
                else
                {
                    m_currentValue = Mathf.Max(smoothValue, m_tweenValue);
                }
            }

            if (m_currentValue == m_tweenValue)
            {
                // Reaching the target exactly restores the sentinel, so later frames stop
                // stepping.
                m_tweenValue = float.MinValue;
            }

            // Keep values in established range.
            if (clampToMaxValue)
            {
                m_currentValue = Mathf.Clamp(m_currentValue, 0, m_maxValue);
            }

            if (OnTweenListeners != null)
            {
                OnTweenListeners(this);
            }

            Refresh();
        }
    }

    public void StartAnimation()
    {
        // The current colour is saved so StopAnimation can restore it; the tween fades the fill
        // alpha to 0.3 and back every 0.75 seconds, repeating until cancelled.
        m_startColor = fill.color;
        RectTransform rectTransform = (RectTransform) fill.transform;
        var endColor = new Color(fill.color.r, fill.color.g, fill.color.b, 0.3f);
        LeanTween.color(rectTransform, endColor, 0.75f).setEase(LeanTweenType.linear).setLoopType(LeanTweenType.pingPong);
    }

    public void StopAnimation()
    {
        // Restores the colour saved by StartAnimation; if called without it, this assigns the
        // default Color, with all components zero.
        fill.color = m_startColor;
        LeanTween.cancel(fill.gameObject);
    }

    protected virtual string FormatDefaultText()
    {
        if (wholeNumbers)
        {
            // The casts truncate, so 7.9 out of 10 shows as 7/10.
            return (int)m_currentValue + "/" + (int)m_maxValue;
        }
        else
        {
            return m_currentValue + "/" + m_maxValue;
        }
    }

    private void Refresh()
    {
        RefreshSlider();
        RefreshText();
    }

    private void RefreshSlider()
    {
        if (slider)
        {
            slider.maxValue = m_maxValue;

            if (clampToMaxValue)
            {
                slider.value = Mathf.Clamp(m_currentValue, 0, maxValue);
            }
            else
            {
                slider.value = m_currentValue;
            }
        }
    }

    private void RefreshText()
    {
        if (label)
        {
            string newText = textFormatter != null ? textFormatter(this) : FormatDefaultText();
            label.text = newText;
        }
    }

    public delegate string TextFormatDelegate(ProgressBarBehaviour progressBar);
    public delegate void OnTweenDelegate(ProgressBarBehaviour progressBar);
}
