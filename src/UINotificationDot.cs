using UnityEngine;

/// <summary>
/// A red dot that re-evaluates whether it should show about once a second, or at once on
/// ForceProcess. Put it on an object that stays active and point dot at the child that is the dot,
/// so that hiding the dot does not stop the checks. The base class has no condition of its own: it
/// keeps the dot as it was set. Subclasses override ShouldShow.
/// </summary>
public class UINotificationDot : MonoBehaviour
{
    private const float PROCESS_INTERVAL = 1f;

    [SerializeField] private GameObject dot;

    private float m_processTimer;

    protected void Update()
    {
        if (GameManager.IsReady())
        {
            m_processTimer += Time.unscaledDeltaTime;
            if (m_processTimer >= PROCESS_INTERVAL)
            {
                ForceProcess();
            }
        }
    }

    public void ForceProcess()
    {
        m_processTimer = 0f;
        if (dot != null)
        {
            dot.SetActive(ShouldShow());
        }
    }

    protected void HideDot()
    {
        if (dot != null)
        {
            dot.SetActive(false);
        }
    }

    protected virtual bool ShouldShow()
    {
        return dot.activeSelf;
    }
}
