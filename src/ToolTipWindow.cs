using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The tooltip bubble that ToolTipManager places over its source. Show pops it in; Hide shrinks
/// it away and then calls back.
/// </summary>
public class ToolTipWindow : MonoBehaviour
{
    private const float TWEEN_TIME = 0.2f;

    [SerializeField] private Text toolTipText;

    /// <summary>
    /// Stops any show or hide in progress and leaves the window active at full size, so its size
    /// can be measured before it is placed.
    /// </summary>
    public void Reset()
    {
        LeanTween.cancel(gameObject);
        gameObject.SetActive(true);
        transform.localScale = Vector3.one;
    }

    public void SetToolTipText(string text)
    {
        if (toolTipText != null)
        {
            toolTipText.text = text;
        }
    }

    public void Show()
    {
        LeanTween.cancel(gameObject);
        gameObject.SetActive(true);
        transform.localScale = Vector3.zero;
        LeanTween.scale(gameObject, Vector3.one, TWEEN_TIME).setEase(LeanTweenType.easeOutBack).setUseEstimatedTime(true);
    }

    /// <summary>
    /// A window that is not showing calls back at once.
    /// </summary>
    public void Hide(Action onHideComplete)
    {
        LeanTween.cancel(gameObject);
        if (gameObject.activeInHierarchy)
        {
            LeanTween.scale(gameObject, Vector3.zero, TWEEN_TIME).setEase(LeanTweenType.easeInExpo).setUseEstimatedTime(true).setOnComplete(delegate()
            {
                gameObject.SetActive(false);
                if (onHideComplete != null)
                {
                    onHideComplete();
                }
            });
        }
        else
        {
            gameObject.SetActive(false);
            if (onHideComplete != null)
            {
                onHideComplete();
            }
        }
    }
}
