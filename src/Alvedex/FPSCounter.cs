/*
 * Measures frame timing with real time, which ignores the game's time scale, and draws it as a
 * label in the top-left corner. Update adds up elapsed seconds and frames. Once at least a quarter
 * second has built up, it copies both totals and resets them, so OnGUI shows the average over the
 * last finished interval rather than a single noisy frame.
 */
using UnityEngine;

namespace Alvedex
{
    public class FPSCounter : MonoBehaviour
    {
        const float UPDATE_INTERVAL = 0.25f; // seconds

        private float m_deltaTime = 0;
        private float m_frameCount = 0;
        private float m_lastUpdate = 0;

        private float m_lastDeltaTime = 0;
        private float m_lastFrameCount = 0;

        private void Start()
        {
            // Sets the baseline so the first Update measures only the time since this component
            // started, not since the app started.
            m_lastUpdate = Time.realtimeSinceStartup;
        }

        private void Update()
        {
            m_deltaTime += Time.realtimeSinceStartup - m_lastUpdate;
            m_frameCount++;
            m_lastUpdate = Time.realtimeSinceStartup;

            if(m_deltaTime >= UPDATE_INTERVAL)
            {
                m_lastDeltaTime = m_deltaTime;
                m_lastFrameCount = m_frameCount;
                m_deltaTime = 0;
                m_frameCount = 0;
            }
        }

        private void OnGUI()
        {
            int w = Screen.width, h = Screen.height;
            // Average over the last snapshot: 0.26 s across 15 frames gives about 17.3 ms, which
            // displays as 58 fps.
            float frameTime = m_lastDeltaTime / m_lastFrameCount;
            float msec = frameTime * 1000f;
            float fps = 1f / frameTime;

            GUIStyle style = new GUIStyle();
            // The label box height and the font size are both 2% of screen height in integer math,
            // so a 1080-pixel screen gives 21.
            Rect rect = new Rect(0, 0, w, h * 2 / 100);

            style.alignment = TextAnchor.UpperLeft;
            style.fontSize = h * 2 / 100;

            if (fps < 30)
            {
                style.normal.textColor = new Color(0.5f, 0, 0, 1.0f);
            }
            else
            {
                style.normal.textColor = new Color(0.0f, 0.0f, 0.5f, 1.0f);
            }

            string label = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
            GUI.Label(rect, label, style);
        }
    }
}
