using UnityEngine;
using UnityEngine.UI;

// Changes the color of the UI element in a 'pingpong' effect
[RequireComponent(typeof(Text))]
[RequireComponent(typeof(RectTransform))]
public class BounceTextColor : MonoBehaviour
{
    [SerializeField]
	private Color fromColor = Color.white;
    
    [SerializeField]
	private Color toColor = Color.white;
    
    [SerializeField]
	private float time = 0.5f;
	
	private RectTransform m_rectTransform = null;
	private Text m_text = null;
	private Color m_originalColor;

	private LTDescr m_bounceTween = null;

	#region UNITY CALLBACKS

	private void Start()
	{
		m_rectTransform = GetComponent<RectTransform>();
		m_text = GetComponent<Text>();
		// Saved so StopBounceAnimation can put back the color the text had before any tween.
		m_originalColor = m_text.color;
		m_bounceTween = null;
		StartBounceAnimation();
	}
	
	private void OnDestroy()
	{
		StopBounceAnimation();
	}
	
	// Resume Tween
	private void OnEnable()
	{
		// OnEnable runs before Start, when m_text is still null, so the first tween starts in
		// Start.
		StartBounceAnimation();
	}
	
	// Pause Tween
	private void OnDisable()
	{
		StopBounceAnimation();
	}
	
	#endregion
	
    // Start ping pong color animation
    private void StartBounceAnimation()
    {
		if (m_bounceTween == null && m_text != null)
		{
			// Snaps to fromColor because the tween runs from the current color to toColor.
			m_text.color = fromColor;
			m_bounceTween = LeanTween.textColor(m_rectTransform, toColor, time).setLoopType(LeanTweenType.pingPong).setUseEstimatedTime(true);
		}
    }
	
    // Cancel color animation
    private void StopBounceAnimation()
    {
		if (m_bounceTween != null)
		{
			// Cancel Tween
			LeanTween.cancel(m_bounceTween.id);
			m_bounceTween = null;

			m_text.color = m_originalColor; // Don't leave the text looking frozen halfway through a tween.
		}
    }
}
