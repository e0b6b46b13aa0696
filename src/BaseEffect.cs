/*
 * Base class for effects built from a type name and an options dictionary. CreateEffect finds the
 * class by reflection, creates an instance and calls Populate. Apply and Remove then wrap the
 * subclass hooks OnApply and OnRemove in the applied flag, so neither hook runs twice in a row.
 * Typed accessors read named options and fall back to the type's default.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using Alvedex;

public class BaseEffect {
    public string id { get; private set; }
    /// <summary>
    /// GetOption reads this dictionary without a null check, so Populate must run before any
    /// accessor is called.
    /// </summary>
    public Dictionary<string, object> options { get; private set; }
    public int count { get; private set; }
    public bool applied { get; private set; }

    public BaseEffect() { }

    public virtual void Populate(string id, Dictionary<string, object> options, int count = 0) {
        this.id = id;
        this.options = options;
        this.count = count;
    }

    public virtual void OnApply() { }
    public virtual void OnRemove() { }

    /// <summary>
    /// A second Apply only logs an error. The flag is set after OnApply returns, so an exception
    /// inside OnApply leaves the flag false.
    /// </summary>
    public void Apply() {
        if (applied) {
            UnityEngine.Debug.LogError("effect is already applied.");
            return;
        }

        OnApply();
        applied = true;
    }

    public void Remove() {
        if (!applied) {
            UnityEngine.Debug.LogError("effect hasn't been applied yet.");
            return;
        }

        OnRemove();
        applied = false;
    }

    public virtual string GetLocalizedDescription() {
        return MonoBehaviourSingleton<LocalizationManager>.instance.GetText("effect_desc_" + GetType().Name, null);
    }

    protected T GetOption<T>(string optionName) {
        T value;
        value = default(T);

        Object rawValue;
        // A missing key gives default(T), such as 0 for a percent or null for a string. A value
        // that throws InvalidCastException is logged and also gives default(T).
        if (options.TryGetValue(optionName, out rawValue)) {
            try {
                value = (T)Convert.ChangeType(rawValue, typeof(T));
            } catch (InvalidCastException) {
                UnityEngine.Debug.LogError("Exception getting option " + optionName + ".");
                value = default(T);
            }
        }

        return value;
    }

    protected string GetOptionAlignment() {
        return GetOption<string>("alignment");
    }

    protected string GetOptionInvestment() {
        return GetOption<string>("investment");
    }

    protected string GetOptionStat() {
        return GetOption<string>("stat");
    }

    protected BigInteger GetOptionBigDelta() {
        return new BigInteger(GetOption<string>("bigDelta"));
    }

    public float GetOptionPercent() {
        return GetOption<float>("percent");
    }

    protected float GetOptionBonusPercent() {
        return GetOption<float>("bonusPercent");
    }

    protected float GetOptionCostPercent() {
        return GetOption<float>("costPercent");
    }

    protected float GetOptionMultiplier() {
        return GetOption<float>("multiplier");
    }

    protected float GetOptionBonus() {
        return GetOption<float>("bonus");
    }

    protected int GetOptionCount() {
        return GetOption<int>("count");
    }

    protected List<string> GetOptionAlignments() {
        List<string> alignments = null;

        string alignment = GetOptionAlignment();
        // An empty or missing alignment and the literal all both expand to every alignment name,
        // and any other value becomes a one-element list.
        if (string.IsNullOrEmpty(alignment)) {
            UnityEngine.Debug.LogWarning("alignment is null or empty, defaulting to all alignments.");
            alignments = AlignmentUtil.GetAllAlignmentNames();

        } else if (alignment == "all") {
            alignments = AlignmentUtil.GetAllAlignmentNames();

        } else {
            alignments = new List<string>() { alignment };
        }

        return alignments;
    }

    protected bool TargetsAllAlignments() {
        string alignment = GetOptionAlignment();
        // Returns true only for the literal all, so a missing alignment gives false here even
        // though GetOptionAlignments expands it to every alignment.
        return (alignment == "all");
    }

    protected string GetLocalizedAlignmentName() {
        string alignment = GetOptionAlignment();
        return AlignmentUtil.GetLocalizedAlignmentName(alignment);
    }

    protected List<string> GetOptionInvestments() {
        List<string> investments = null;

        JArray investmentArray = GetOption<JArray>("investments");
        if (investmentArray != null) {
            // Serializes the JSON array and reads it back to get a plain string list, and returns
            // null when the option is absent.
            investments = JsonConvert.DeserializeObject<List<string>>(JsonConvert.SerializeObject(investmentArray));
        }

        return investments;
    }

    protected string GetLocalizedInvestmentNames() {
        string namesString = string.Empty;

        List<string> investments = GetOptionInvestments();
        if (investments != null) {
            // Joins the localized names with a comma and a space, as in A, B, C, and gives an
            // empty string when there is no list.
            for (int i = 0; i < investments.Count; ++i) {
                if (i > 0) {
                    namesString += ", ";
                }

                namesString += InvestmentManager.instance.GetLocalizedName(investments[i]);
            }
        }

        return namesString;
    }

    public static BaseEffect CreateEffect(string effectType,
            Dictionary<string, object> effectOptions,
            string effectId = "",
            int effectCount = 0) {

        // effectType must be a name that Type.GetType can resolve. An unknown name logs an error
        // and returns null, and a type not derived from BaseEffect makes the cast throw.
        Type type = Type.GetType(effectType);
        if (type == null) {
            UnityEngine.Debug.LogError("unknown effect type: " + effectType);
            return null;
        }

        BaseEffect effect = (BaseEffect)Activator.CreateInstance(type);
        effect.Populate(effectId, effectOptions, effectCount);
        return effect;
    }
}
