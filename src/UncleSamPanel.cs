/*
 * Shows one Uncle Sam figure under this panel, taken from the object pool. ShowUncleSam stores the
 * state, returns any current figure to the pool, fetches the prefab that matches the state, and
 * fires the state's animation trigger. Only one pooled instance is held at a time, in m_uncleSam.
 */
using UnityEngine;

public class UncleSamPanel : MonoBehaviour
{
    private static string PREFAB_NEUTRAL = "unclesam_neutral";

    private static string PREFAB_AGGRESSIVE = "unclesam_aggressive";

    private static string PREFAB_CTA = "unclesam_cta";

    private UncleSamState m_state;

    private GameObject m_uncleSam;

    public void ShowUncleSam(UncleSamState state)
    {
        m_state = state;
        // Releasing first is required, because CreateUncleSam does nothing while an instance is
        // still held; even a repeat of the same state gets a fresh instance.
        ReleaseUncleSam();
        CreateUncleSam();
        PlayUncleSam();
    }

    private void ReleaseUncleSam()
    {
        if (m_uncleSam != null)
        {
            // Detaches the figure from the panel before it goes back to the pool.
            m_uncleSam.transform.SetParent(null);
            MonoBehaviourSingleton<ObjectPoolManager>.instance.Release(m_uncleSam, 0f);
            m_uncleSam = null;
        }
    }

    private void CreateUncleSam()
    {
        if (m_uncleSam == null)
        {
            string prefabName = string.Empty;
            // Idle and action states share a prefab; the action is only a trigger set later in
            // PlayUncleSam.
            switch (m_state)
            {
                case UncleSamState.Neutral_Idle:
                case UncleSamState.Neutral_Hatsoff:
                    prefabName = PREFAB_NEUTRAL;
                    break;
                case UncleSamState.Aggressive_Idle:
                case UncleSamState.Aggressive_Fist:
                    prefabName = PREFAB_AGGRESSIVE;
                    break;
                case UncleSamState.CTA_Idle:
                    prefabName = PREFAB_CTA;
                    break;
                default:
                    // With no prefab chosen, m_uncleSam stays null and PlayUncleSam does nothing.
                    Debug.LogError("Unable to load uncle sam prefab, " + m_state.ToString() + " is not a valid state.");
                    break;
            }
            if (!string.IsNullOrEmpty(prefabName))
            {
                m_uncleSam = MonoBehaviourSingleton<ObjectPoolManager>.instance.Get(prefabName);
                if (m_uncleSam != null)
                {
                    Alvedex.UIUtil.AttachChild(base.gameObject, m_uncleSam, false);
                    m_uncleSam.transform.localPosition = Vector3.zero;
                }
            }
        }
    }

    private void PlayUncleSam()
    {
        if (m_uncleSam != null)
        {
            Animator animator = m_uncleSam.GetComponent<Animator>();
            if (animator != null)
            {
                // The idle states set no trigger and stay in the prefab's default animation.
                if (m_state == UncleSamState.Neutral_Hatsoff)
                {
                    animator.SetTrigger("NeutralHatoff");
                }
                else if (m_state == UncleSamState.Aggressive_Fist)
                {
                    animator.SetTrigger("AggressiveFist");
                }
            }
        }
    }
}
