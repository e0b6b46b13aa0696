/*
 * Effect that also carries an endorsement level and a maximum level. Its CreateEffect builds the
 * subclass by type name in the same way as BaseEffect.CreateEffect, with count fixed at 0, then
 * sets both levels.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EndorsementEffect : BaseEffect {
    public int currLevel { get; private set; }
    public int maxLevel { get; private set; }

    public static EndorsementEffect CreateEffect(string effectType,
            Dictionary<string, object> effectOptions,
            string effectId,
            int currentLevel,
            int maximumLevel) {

        Type type = Type.GetType(effectType);
        if (type == null) {
            UnityEngine.Debug.LogError("unknown effect type: " + effectType);
            return null;
        }

        EndorsementEffect effect = (EndorsementEffect)Activator.CreateInstance(type);
        effect.Populate(effectId, effectOptions, 0);
        // The levels have private setters, so only this class can set them, and it does so here at
        // creation.
        effect.currLevel = currentLevel;
        effect.maxLevel = maximumLevel;
        return effect;
    }
}
