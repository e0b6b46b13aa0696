/*
 * Base for stat modifiers that carry an id and a BigInteger value. Subclasses override
 * CalculateModValue, which the modValue getter runs at most once per frame. They may also hook
 * per-frame work into DoUpdate and DoLateUpdate, which Update and LateUpdate run at most once per
 * frame and only once GameManager reports ready.
 */
using Alvedex;
using UnityEngine;

public class GameplayStatModifier
{
    private const string DEFAULT_ID = "default_Id";
    protected BigInteger m_modValue;

    public GameplayStatModifier(string inID, BigInteger value)
    {
        // A null or empty id falls back to default_Id.
        id = !string.IsNullOrEmpty(inID) ? inID : DEFAULT_ID;
        m_modValue = value;
    }

    public string id { get; private set; }

    public void Update()
    {
        if (GameManager.IsReady() && m_lastFrameUpdate != Time.frameCount)
        {
            DoUpdate();
            m_lastFrameUpdate = Time.frameCount;
        }
    }

    protected virtual void DoUpdate()
    {

    }

    public void LateUpdate()
    {
        if (GameManager.IsReady() && m_lastFrameLateUpdate != Time.frameCount)
        {
            DoLateUpdate();
            m_lastFrameLateUpdate = Time.frameCount;
        }
    }

    protected virtual void DoLateUpdate()
    {

    }

    public BigInteger modValue
    {
        get
        {
            if (m_lastFrameCalculation != Time.frameCount)
            {
                CalculateModValue();
                m_lastFrameCalculation = Time.frameCount;
            }

            if (m_modValue == null)
            {
                m_modValue = new BigInteger(0);
            }

            return m_modValue;
        }
        set
        {
            m_modValue = value;
        }
    }

    protected virtual void CalculateModValue()
    {

    }

    /// <summary>
    /// The frame trackers start at -1 so that the first call in any frame, frame 0 included, does
    /// its work.
    /// </summary>
    int m_lastFrameCalculation = -1;
    int m_lastFrameUpdate = -1;
    int m_lastFrameLateUpdate = -1;
}
