/*
 * Plain data that pairs a spell's configuration with its list of effects.
 */
using System.Collections.Generic;
using UnityEngine;

public class Spell
{
    public SpellConfig config;
    public List<BaseEffect> effects;
}
