/*
 * Keeps track of the effects currently applied, in three indexes: a flat list, a map from id to
 * effect, and a map from runtime class name to a list of effects. The ApplyEffect overloads that
 * take a config or a type string build an effect with BaseEffect.CreateEffect and pass it to
 * ApplyEffect(BaseEffect). That method calls Apply and then adds the effect to the indexes.
 * RemoveEffect takes the effect out of the indexes before calling its Remove. Every method that
 * changes state ends with SetDirty.
 */
using UnityEngine;

using System.Collections.Generic;

public class EffectManager : MonoBehaviourSingleton<EffectManager> {
    public List<BaseEffect> appliedEffects { get; private set; }
    public Dictionary<string, BaseEffect> appliedEffectsById { get; private set; }
    public Dictionary<string, List<BaseEffect>> appliedEffectsByType { get; private set; }


    public EffectManager() {
        appliedEffects = new List<BaseEffect>();
        appliedEffectsById = new Dictionary<string, BaseEffect>();
        appliedEffectsByType = new Dictionary<string, List<BaseEffect>>();
    }

    public void Clear() {
        // Loops over a copy, so any change to appliedEffects during a Remove call cannot break the
        // enumeration. Each Remove is called directly here, not through RemoveEffect.
        BaseEffect[] effectsSnapshot = appliedEffects.ToArray();
        foreach (BaseEffect effect in effectsSnapshot) {
            effect.Remove();
        }
        appliedEffects.Clear();
        appliedEffectsById.Clear();
        appliedEffectsByType.Clear();
        SetDirty();
    }

    public void ApplyEffect(BaseEffect effect) {
        if (effect != null) {
            effect.Apply();
            appliedEffects.Add(effect);

	        // An effect whose id is already taken is still applied and listed by type. The id map
	        // keeps the first effect that used that id.
	        if(!string.IsNullOrEmpty(effect.id) ) {
	            if (!appliedEffectsById.ContainsKey(effect.id)) {
	                appliedEffectsById.Add(effect.id, effect);
	            } else {
	                Debug.LogWarning("An effect with the id already exists. " + effect.id);
	            }
	        }

            // The key is the simple class name, so classes with the same name in different
            // namespaces share one list.
            string typeName = effect.GetType().Name;
            List<BaseEffect> effectsByType = null;
            // Covers a key that exists but holds a null list, which would otherwise fail at
            // effectsByType.Add.
            if (appliedEffectsByType.TryGetValue(typeName, out effectsByType)) {
                if (effectsByType == null) {
                    effectsByType = new List<BaseEffect>();
                    appliedEffectsByType.Add(typeName, effectsByType);
                }
            } else {
                effectsByType = new List<BaseEffect>();
                appliedEffectsByType.Add(typeName, effectsByType);
            }

            effectsByType.Add(effect);
            SetDirty();
        }
    }

    /// <summary>
    /// Returns null, and applies nothing, when CreateEffect returns null.
    /// </summary>
    public BaseEffect ApplyEffect(string effectType, Dictionary<string, object> effectOptions, string id, int count = 0) {
        BaseEffect effect = BaseEffect.CreateEffect(effectType, effectOptions, id, count);
        if (effect != null) {
            ApplyEffect(effect);
        }
        return effect;
    }

    public BaseEffect ApplyEffect(EffectConfig effectConfig, string id, int count = 0) {
        BaseEffect retVal = null;
        if (effectConfig != null) {
            retVal = ApplyEffect(effectConfig.effectType, effectConfig.effectOptions, id, count);
        }
        return retVal;
    }

    public List<BaseEffect> ApplyEffects(List<EffectConfig> effectConfigs, string source, int count = 0) {
        List<BaseEffect> effects = new List<BaseEffect>();

        if (effectConfigs != null) {
            foreach (EffectConfig config in effectConfigs) {
                // For example, source "potion" and type "Heal" give the id "potion-Heal". Two
                // configs of the same type from one source share an id, so only the first is kept
                // in the id map.
                string id = source + "-" + config.effectType;
                BaseEffect effect = ApplyEffect(config, id, count);
                if (effect != null) {
                    effects.Add(effect);
                }
            }
        }

        return effects;
    }

    public BaseEffect GetEffectById(string id) {
        BaseEffect retVal = null;
        if (appliedEffectsById != null) {
            // id must not be null, because Dictionary.TryGetValue throws on a null key.
            appliedEffectsById.TryGetValue(id, out retVal);
        }
        return retVal;
    }

    public List<BaseEffect> GetEffectsByType(string effectType) {
        List<BaseEffect> retVal = null;
        if (appliedEffectsByType != null) {
            // Returns the live internal list, not a copy. The result is null for a type never
            // applied, and an empty list once all effects of that type are removed.
            appliedEffectsByType.TryGetValue(effectType, out retVal);
        }
        return retVal;
    }

    public bool HasEffectByType(string effectType) {
        bool retVal = false;
        List<BaseEffect> effectsByType = GetEffectsByType(effectType);
        // Type lists stay in the map after they empty, so the count is checked as well.
        if (effectsByType != null && effectsByType.Count > 0) {
            retVal = true;
        }
        return retVal;
    }

    public void RemoveEffect(BaseEffect effect) {
        if (effect != null) {
            appliedEffects.Remove(effect);
            // Only the effect stored under the id leaves the id index; a duplicate never entered it.
            if (!string.IsNullOrEmpty(effect.id) && GetEffectById(effect.id) == effect) {
                appliedEffectsById.Remove(effect.id);
            }

            string typeName = effect.GetType().Name;
            List<BaseEffect> effectsByType = null;
            if (appliedEffectsByType.TryGetValue(typeName, out effectsByType) && effectsByType != null) {
                effectsByType.Remove(effect);
            }
            effect.Remove();
            SetDirty();
        }
    }

    public void RemoveEffectById(string id) {
        // An unknown id gives null, and RemoveEffect ignores null.
        RemoveEffect(GetEffectById(id));
    }

    public void RemoveEffects(List<BaseEffect> effects) {
        if (effects != null) {
            // The copy is needed because the list passed in may be the live type list from
            // GetEffectsByType, which RemoveEffect shrinks during the loop.
            BaseEffect[] effectsCopy = effects.ToArray();
            foreach (BaseEffect effect in effectsCopy) {
                RemoveEffect(effect);
            }
        }
    }

    public void RemoveEffectsByType(string effectType) {
        RemoveEffects(GetEffectsByType(effectType));
    }
}
