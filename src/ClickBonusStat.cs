/*
 * A GameplayStat with no behaviour of its own, built from a name and a starting base value.
 */
using UnityEngine;
using Alvedex;

public class ClickBonusStat : GameplayStat
{
    public ClickBonusStat(string statName, BigInteger statBase) : base(statName, statBase)
    {
    }
    
}
