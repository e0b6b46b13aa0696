/*
 * Adds a repeating shimmer sweep over a button on devices that are not classed as low-end. Each
 * enable restarts an initialization coroutine. It waits a second, instantiates the shimmer prefab
 * as a child, copies the button image's sprite and type onto the shimmer's mask image, and hides
 * the shimmer. Update then calls Shimmer whenever the whole seconds since the last shimmer reach a
 * multiple of shimmerInterval. On low-end devices the component removes itself instead.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ButtonShimmer : MonoBehaviour {

	public Image buttonToShimmerImage;
	public RectTransform shimmerContainer;
	public Mask mask;
	public Image imageMask;
	public GameObject shimmerGO;

	public float shimmerLength = 4f;
	public float shimmerInterval = 8f;
	public float shimmerTweenTime = 1f;
	
	private float m_lastShimmer;
	private bool m_initialized = false;
	private Coroutine m_initializeCoroutine;

	IEnumerator Initialize() {
		// The timer resets on every enable, before the initialized check, so re-enabling the
		// button restarts the interval count.
		m_lastShimmer = Mathf.Floor(Time.realtimeSinceStartup);
		if(m_initialized) yield break;
		if(!Alvedex.QualitySettingsHelper.IsLowEndDevice()) {
			yield return new WaitForSeconds(1);
			shimmerGO = AssetBundleManager.Instantiate("intro/Shimmer");
			Alvedex.UIUtil.AttachChild(gameObject, shimmerGO, false);
			shimmerContainer = shimmerGO.transform.Find("ShContainer").transform as RectTransform;
			Button buttonToShimmer = GetComponent<Button>();
			// The mask copies from the Button's target image; without a Button it falls back to
			// the first Image found on this object or its children.
			if(buttonToShimmer != null) buttonToShimmerImage = buttonToShimmer.image;
			else {
				 buttonToShimmerImage = GetComponentInChildren<Image>();
			}
			mask = shimmerGO.GetComponent<Mask>();
			imageMask = shimmerGO.GetComponent<Image>();
			imageMask.sprite = buttonToShimmerImage.sprite;
			imageMask.type = buttonToShimmerImage.type;
			shimmerGO.SetActive(false);
			m_initialized = true;
			yield break;
		} else {
			Destroy(this);
		}
	}

	public void OnEnable() {
		if(m_initializeCoroutine != null) StopCoroutine(m_initializeCoroutine);
		m_initializeCoroutine = StartCoroutine(Initialize());
	}

	public void Update () {
		if(!m_initialized) return;
		float now = Mathf.FloorToInt(Time.realtimeSinceStartup);
		// Both sides are floored to whole seconds. With shimmerInterval 8 and the last shimmer at
		// 100, the check passes at 108. The first clause stops it from firing again in the same
		// second as the last shimmer.
		if(now != m_lastShimmer && (Mathf.Floor(Time.realtimeSinceStartup)-m_lastShimmer) % shimmerInterval == 0) {
			Shimmer();
		}
	}

	void Shimmer() {
		shimmerGO.SetActive(true);
		shimmerContainer.anchoredPosition = Vector2.zero;

		// The container slides from zero to shimmerLength times the button width: a 200-wide
		// button with length 4 ends at x 800. setRepeat(2) with loop clamp plays the sweep twice,
		// each pass restarting from the start.
		LeanTween.move(shimmerContainer, new Vector2(buttonToShimmerImage.rectTransform.rect.width*shimmerLength,0), shimmerTweenTime).setRepeat(2).setLoopClamp();
		m_lastShimmer = Mathf.Floor(Time.realtimeSinceStartup);
	}

}
