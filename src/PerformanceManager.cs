/*
 * Measures frame rate in real time, independent of timeScale. Update counts frames and elapsed
 * seconds, and a once-per-second callback turns the per-second count into a running minimum.
 * PreInitialize must run first to set the baseline and schedule that callback. InitializeTracking
 * reports the minimum and average FPS to analytics at 10, 30 and 60 seconds.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;

public class PerformanceManager : MonoBehaviourSingleton< PerformanceManager >
{
    private const int MAX_FRAMECOUNT = 2147483647;  // Int32.Max

    private float m_lastUpdateTime;
    private float m_timeChunk;
    private int m_frameCount;
    private int m_secondFrameCount;

    private float m_deltaTime;

    private float m_minFPS;

    private bool m_initialSecondCheck;

    public IEnumerator PreInitialize()
    {
        m_lastUpdateTime = Time.realtimeSinceStartup;
        m_timeChunk = 0f;
        m_frameCount = 0;
        m_secondFrameCount = 0;

        InvokeRepeating("UpdateSecond", 1.0f, 1.0f);

        yield return null;
    }

    public float minFPS
    {
        get
        {
            return m_minFPS;
        }
    }

    /// <summary>
    /// Frames divided by seconds since PreInitialize. For example, 600 frames over 20 seconds gives
    /// 30.
    /// </summary>
    public float averageFPS
    {
        get
        {
            float value = 0;

            if (ValidFrameCount())
            {
                value = (m_frameCount / m_timeChunk);
            }

            return value;
        }
    }

    private bool ValidFrameCount()
    {
        return (m_frameCount < MAX_FRAMECOUNT) || m_frameCount < 0;
    }

    /// <summary>
    /// Until the game is initialized, the counter is not reset, so the first reading after that can
    /// span many seconds. Skipping that first reading keeps it out of the minimum. A minimum of 0
    /// means no reading has been taken yet.
    /// </summary>
    private void UpdateSecond()
    {
        if (!GameManager.instance.initialized)
        {
            return;
        }

        int secondFPS = m_secondFrameCount;
        m_secondFrameCount = 0;

        // ignore the first check
        if (!m_initialSecondCheck)
        {
            m_initialSecondCheck = true;
            return;
        }

        if (secondFPS < m_minFPS || m_minFPS == 0)
        {
            m_minFPS = secondFPS;
        }
    }

    /// <summary>
    /// Counting stops once the frame count reaches Int32.MaxValue, so the increment does not wrap.
    /// </summary>
    void Update()
    {
        if (!ValidFrameCount())
        {
            return;
        }

        m_deltaTime = Time.realtimeSinceStartup - m_lastUpdateTime;
        m_timeChunk += m_deltaTime;
        ++m_frameCount;

        m_lastUpdateTime = Time.realtimeSinceStartup;

        ++m_secondFrameCount;
    }


    /// <summary>
    /// Each report gives the values at that moment, and the event names are "start_up_10s",
    /// "start_up_30s" and "start_up_60s".
    /// </summary>
    public void InitializeTracking()
    {
        StartCoroutine(TrackStartUpFPS(10));
        StartCoroutine(TrackStartUpFPS(30));
        StartCoroutine(TrackStartUpFPS(60));
    }

    private IEnumerator TrackStartUpFPS(int delay)
    {
        yield return new WaitForSeconds(delay);

        Alvedex.AnalyticsHelper.TrackFPSEvent("start_up_" + delay + "s", minFPS.ToString(), averageFPS.ToString());
    }
}
