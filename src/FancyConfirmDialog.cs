/*
 * Adds an UncleSamPanel state and a scale-in animation of the message container to ConfirmDialog.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FancyConfirmDialog : ConfirmDialog
{
    [SerializeField]
    private UncleSamPanel uncleSam;
    [SerializeField]
    private GameObject messageContainer;

    [HideInInspector]
    public UncleSamState state;
    public Button closeXButton;

    #region Messages

    protected override void Start()
    {
        base.Start();

        // Starts at scale zero and tweens to full size over TWEEN_TIME, using estimated time so
        // Time.timeScale does not affect it.
        UpdateContainerScale(0);

        LeanTweenType easeType = LeanTweenType.easeOutExpo;
        LeanTween.value(gameObject, UpdateContainerScale, 0.0f, 1.0f, TWEEN_TIME).setEase(easeType).setUseEstimatedTime(true);
    }

    private void OnDestroy()
    {
        LeanTween.cancel(gameObject);
    }

    #endregion

    /// <summary>
    /// Options must not be null here: base.Populate tolerates null, but options.forceClose is read
    /// directly below.
    /// </summary>
    public void Populate(Options options, UncleSamState state = UncleSamState.Neutral_Idle)
    {
        base.Populate(options);

        this.state = state;

        if (uncleSam)
        {
            uncleSam.ShowUncleSam(state);
        }

        // The X button is only ever activated here, never hidden, so its prefab default applies
        // when forceClose is false.
        if (options.forceClose && closeXButton != null)
        {
            closeXButton.gameObject.SetActive(true);
        }
    }

    private void UpdateContainerScale(float scale)
    {
        if (messageContainer)
        {
            RectTransform containerRT = messageContainer.GetComponent<RectTransform>();
            containerRT.localScale = new Vector3(scale, scale, scale);
        }
    }

    private void OnEnable()
    {
        if (uncleSam)
        {
            uncleSam.ShowUncleSam(state);
        }
    }
}
