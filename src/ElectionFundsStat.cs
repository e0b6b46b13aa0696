/*
 * A GameplayStat whose base value starts at zero; it adds no behaviour of its own.
 */
using UnityEngine;
using Alvedex;

public class ElectionFundsStat : GameplayStat
{
     public ElectionFundsStat(string statName) : base(statName, 0)
    {
    }
}
