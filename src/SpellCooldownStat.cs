/*
 * A GameplayStat that also records the name of the spell it belongs to; its value is calculated as
 * in the base class.
 */
using UnityEngine;
using Alvedex;

public class SpellCooldownStat : GameplayStat
{
    public SpellCooldownStat(string inSpellName, string statName, BigInteger statBase) : base(statName, statBase)
    {
        spellName = inSpellName;
    }

    public string spellName { get; private set; }
}
