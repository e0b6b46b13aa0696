using System;
using System.Collections.Generic;
using UnityEngine;

/**
 * A TimeScaleManager singleton, which provides an API to add various sources for adjusting the timeScale
 * of the game.
 */
public class TimeScaleManager : MonoBehaviourSingleton<TimeScaleManager>
{
    /// <summary>
    /// Ids and scales are parallel lists used as a stack. Index i in one matches index i in the
    /// other, and the last entry is the active scale.
    /// </summary>
    private List<string> m_gameMutexIds;            // A list of unique ids corresponding to the game mutexes currently in play.
    private List<float>  m_gameMutexScales;         // A list of scales corresponding to game mutexes currently in play.
    public  string       activeGameMutex { get; private set; }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        Reset();
    }

    /// <summary>
    /// Clears the stack without touching Time.timeScale. ResetAllGameTimeScales sets the scale
    /// itself.
    /// </summary>
    void Reset()
    {
        m_gameMutexIds = new List<string>();
        m_gameMutexScales = new List<float>();
        activeGameMutex = null;
    }

    /**
     * Completely resets time scale.
     */
    public void ResetAllGameTimeScales()
    {
        _debug("Resetting all game time scales!");
        Reset();
        Time.timeScale = 1.0f;
    }

    /**
     * Returns true if an element of m_gameMutexIds matches "id".
     */
    public bool HasGameTimeScale(string id) { return m_gameMutexIds.Contains(id); }

    /**
     * Adds a new time scale source as identified by id.
     * We push the information onto data structures representing a stack.
     */
    public bool AddGameTimeScale(string id, float scale)
    {
        _debug("Adding game time scale: id - " + id + ", scale - " + scale);
        // Ids are unique. A duplicate is rejected and leaves the current scale unchanged.
        if (m_gameMutexIds.Contains(id))
        {
            _debug("Error adding game time scale " + id + ": id is already registered.");
            return false;
        }

        m_gameMutexIds.Add(id);
        m_gameMutexScales.Add(scale);
        // The newest source always takes effect, even if its scale is lower or higher than the
        // ones beneath it.
        activeGameMutex = id;
        Time.timeScale = scale;
        return true;
    }

    /**
     * Removes game time scale identified with id and "pops" off other time scales until we get to
     * the next valid scale.
     */
    public bool RemoveGameTimeScale(string id)
    {
        _debug("Removing game time scale: id - " + id);
        if (!m_gameMutexIds.Contains(id))
        {
            _debug("Error removing game time scale " + id + ": id is not registered.");
            return false;
        }

        // Removing from the middle keeps the top scale active. Removing the top restores the next
        // one down, and an empty stack returns to normal speed 1.0.
        int index = m_gameMutexIds.IndexOf(id);
        m_gameMutexIds.RemoveAt(index);
        m_gameMutexScales.RemoveAt(index);

        if(m_gameMutexIds.Count > 0)
        {
            activeGameMutex = m_gameMutexIds[m_gameMutexIds.Count - 1];
            Time.timeScale = m_gameMutexScales[m_gameMutexScales.Count - 1];
        }
        else
        {
            activeGameMutex = null;
            Time.timeScale = 1.0f;
        }
        return true;
    }

    private void _debug(string message)
    {

    }
}
