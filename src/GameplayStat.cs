/*
 * A named big-integer value built from a base and two lists of modifiers. The base is copied, then
 * each multiplier adds a fraction of the running value in list order, then each additive is added.
 * The result is cached per rendered frame and recomputed on the first read in a new frame. Every
 * mutator resets the frame stamp so the next read recalculates. Update and LateUpdate forward to
 * every modifier at most once per frame, and only after GameManager reports ready. Subclasses
 * replace the base step or the whole calculation through the virtual methods.
 */
using System.Collections.Generic;
using UnityEngine;
using Alvedex;

public class GameplayStat
{
    public string statName { get; private set; }
    public BigInteger baseValue { get; protected set; }
    protected BigInteger m_statValue;
    public List<GameplayStatModifier> multipliers { get; private set; }
    public List<GameplayStatModifier> additives { get; private set; }

    public GameplayStat(string statName, BigInteger baseValue)
    {
        this.statName = statName;
        this.baseValue = baseValue.Clone();
        multipliers = new List<GameplayStatModifier>();
        additives = new List<GameplayStatModifier>();
    }

    /// <summary>
    /// Frame stamps for each once-per-frame guard. A value of -1 matches no frame, so the first
    /// call always runs.
    /// </summary>
    private int m_lastFrameCalculation = -1;
    private int m_lastFrameUpdate = -1;
    private int m_lastFrameLateUpdate = -1;

    public void Update()
    {
        if (GameManager.IsReady())
        {
            // Repeated calls within the same frame are ignored, so several owners can call Update
            // without double-updating the modifiers.
            if (m_lastFrameUpdate != Time.frameCount)
            {
                DoUpdate();
                m_lastFrameUpdate = Time.frameCount;
            }
        }
    }

    protected virtual void DoUpdate()
    {
        foreach (GameplayStatModifier multiplier in multipliers)
        {
            multiplier.Update();
        }

        foreach (GameplayStatModifier additive in additives)
        {
            additive.Update();
        }
    }

    public void LateUpdate()
    {
        if (GameManager.IsReady())
        {
            if (m_lastFrameLateUpdate != Time.frameCount)
            {
                DoLateUpdate();
                m_lastFrameLateUpdate = Time.frameCount;
            }
        }
    }

    protected virtual void DoLateUpdate()
    {
        foreach (GameplayStatModifier multiplier in multipliers)
        {
            multiplier.LateUpdate();
        }

        foreach (GameplayStatModifier additive in additives)
        {
            additive.LateUpdate();
        }
    }

    public BigInteger statValue
    {
        get
        {
            // Only the mutators below reset this stamp. If a modifier's modValue changes after a
            // read in the same frame, the change shows up from the next frame on.
            if (m_lastFrameCalculation != Time.frameCount)
            {
                CalculateStatValue();
                m_lastFrameCalculation = Time.frameCount;
            }

            return m_statValue;
        }
    }

    /// <summary>
    /// Order matters: multipliers compound on each other first, and additives come last, so
    /// additives are never scaled.
    /// </summary>
    protected virtual void CalculateStatValue()
    {
        ApplyBase();
        ApplyMultipliers();
        ApplyAdditives();
    }

    protected virtual void ApplyBase()
    {
        m_statValue = baseValue.Clone();
    }

    protected void ApplyMultipliers()
    {
        // A zero value stays zero under any multiplier, so the loop is skipped.
        if (!m_statValue.IsZero && multipliers.Count > 0)
        {
            foreach (GameplayStatModifier multiplier in multipliers)
            {
                // modValue is expressed in units of the default game stat denominator, and each
                // multiplier compounds on the running result. Example with a denominator of 10000:
                // a base of 200 with multipliers 5000 and 1000 gives 200 + 100 = 300, then 300 +
                // 30 = 330. The division truncates at each step.
                m_statValue += (m_statValue * multiplier.modValue) / GameManager.GetDefaultGameStatDenominator();
            }
        }
    }

    protected void ApplyAdditives()
    {
        if (additives.Count > 0)
        {
            foreach (GameplayStatModifier additive in additives)
            {
                m_statValue += additive.modValue;
            }
        }
    }

    public virtual void ModifyBase(int delta)
    {
        ModifyBase(new BigInteger(delta));
    }

    public virtual void ModifyBase(BigInteger delta)
    {
        // Resetting the stamp makes the next statValue read recalculate, even within this frame.
        baseValue += delta;
        m_lastFrameCalculation = -1;
    }

    public void ResetBase()
    {
        baseValue = new BigInteger(0);
        m_lastFrameCalculation = -1;
    }

    public virtual void AddMultiplier(GameplayStatModifier multiplier)
    {
        multipliers.Add(multiplier);
        m_lastFrameCalculation = -1;
    }

    public virtual void RemoveMultipliersWithId(string id)
    {
        // Removes every modifier whose id matches; if none match, nothing changes.
        multipliers.RemoveAll(delegate (GameplayStatModifier multiMod)
        {
            return multiMod.id == id;
        });

        m_lastFrameCalculation = -1;
    }
    
    public virtual void AddAdditive(GameplayStatModifier additive)
    {
        additives.Add(additive);
        m_lastFrameCalculation = -1;
    }

    public virtual void RemoveAdditivesWithId(string id)
    {
        additives.RemoveAll(delegate (GameplayStatModifier addMod)
        {
            return addMod.id == id;
        });

        m_lastFrameCalculation = -1;
    }


    /// <summary>
    /// Static, so one cached factor is shared by all stats. Values of 0 or less mean it has not
    /// been computed yet.
    /// </summary>
    private static int m_cachedMultiplierFactor = -1;

    public virtual string GetEditorDisplayName()
    {
        return statName;
    }

    /// <summary>
    /// Converts a whole percent into modifier units: the denominator divided by 100. Example: a
    /// denominator of 10000 gives 100, so 5% becomes 500. The factor is computed once and cached. A
    /// denominator below 100 logs an error and uses 1. BigInteger.ToInt32 requires the denominator
    /// to fit in an int.
    /// </summary>
    public static int GetMultiplierFactorForPercent()
    {
        if (m_cachedMultiplierFactor <= 0)
        {
            int percentFactor = 100;
            int denominator = BigInteger.ToInt32(GameManager.GetDefaultGameStatDenominator());
            if (denominator >= percentFactor)
            {
                m_cachedMultiplierFactor = denominator / percentFactor;
            }
            else
            {
                m_cachedMultiplierFactor = 1;
                Debug.LogError("game stat denominator is smaller than required magnitude of " + percentFactor + " , defaulting to 1.");
            }
        }

        return m_cachedMultiplierFactor;
    }
}
