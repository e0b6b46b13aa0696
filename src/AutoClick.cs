/*
 * Sends simulated collect clicks to the candidate dialog at a fixed interval. It uses a time
 * accumulator, so leftover frame time carries over from one tick to the next.
 */
using UnityEngine;

public class AutoClick : MonoBehaviour 
{
    public float interval { get; private set; }

    private float m_intervalTimer;

    public void Populate(float interval)
    {
        this.interval = interval;
        m_intervalTimer = 0;
    }

    void Update()
    {
        // An interval of 0 (the value before Populate is called) turns clicking off. Without this
        // check the while loop below would never end.
        if (Mathf.Approximately(interval, 0))
        {
            return;
        }

        m_intervalTimer += Time.deltaTime;

        // This is a loop rather than an if, so one long frame can fire several clicks. For
        // example, interval 0.25 and deltaTime 0.6 fire two clicks and carry 0.1 over. Ticks that
        // fall while the game isn't ready or the candidate isn't active are used up without
        // clicking.
        while (m_intervalTimer >= interval)
        {
            if (GameManager.IsReady() && CandidateDialog.instance != null && MonoBehaviourSingleton<CandidateManager>.instance.candidateState == CandidateState.Active)
            {
                CandidateDialog.instance.SimulateCollectClick();
            }

            m_intervalTimer -= interval;
        }
    }

    public void Kill()
    {
        // Destroys only this component; the GameObject stays.
        Destroy(this);
    }
}
