/*
 * Scales a RectTransform uniformly back and forth between startScale and endScale using a
 * LeanTween value tween. The tween starts in Start and is cancelled in OnDestroy. When intervals
 * is 0 or more, the repeat count is capped, and on completion the handle is cleared so
 * StartBounceAnimation can start a new tween.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class BounceAnimation : MonoBehaviour
{
	private RectTransform m_rectTransform = null;
	private LTDescr m_bounceTween = null;

    [SerializeField]
    private float startScale = 1f;

    [SerializeField]
    private float endScale = 1.2f;

    [SerializeField]
    private float time = 0.5f;

    [SerializeField]
    public int intervals = -1;

	#region UNITY CALLBACKS

	private void Start()
	{
		m_rectTransform = GetComponent<RectTransform>();
		m_bounceTween = null;
		StartBounceAnimation();
	}
	
	private void OnDestroy()
	{	
		StopBounceAnimation();
	}
	
	#endregion

    public void StartBounceAnimation()
    {   
        // A non-null handle means a tween is already running, so a second call does not stack
        // another tween on top.
        if (m_bounceTween == null)
		{
			// setUseEstimatedTime makes the tween advance on real time instead of scaled game
			// time.
			m_bounceTween = LeanTween.value(gameObject, UpdateBounceAnimation, startScale, endScale, time).setEase(LeanTweenType.easeOutBack).setLoopType(LeanTweenType.pingPong).setUseEstimatedTime(true);
			if (intervals > -1)
			{
                // Repeats are limited only when intervals is 0 or more; the default of -1 leaves
                // the ping-pong looping. OnComplete clears the handle so the tween can be
                // restarted.
                m_bounceTween.setRepeat(intervals).setOnCompleteOnRepeat(false).setOnComplete(OnComplete); //setRepeat -1 is infinity
            }
		}
    }

    private void OnComplete()
	{
		m_bounceTween = null;
	}

    // Callbacks
    private void UpdateBounceAnimation(float tweenValue)
    {
        // Tween callbacks keep arriving while the component is disabled; during that time the
        // scale is not applied.
        if (enabled && m_rectTransform != null)
        {
            m_rectTransform.localScale = Vector3.one * tweenValue;
        }
    }

    // Cancel Callback
    private void StopBounceAnimation()
    {
        if (m_bounceTween != null)
        {
            LeanTween.cancel(m_bounceTween.id);
            m_bounceTween = null;
        }
    }
}
