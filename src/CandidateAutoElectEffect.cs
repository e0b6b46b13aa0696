/*
 * Effect with no overrides, so applying or removing it changes nothing.
 */
using UnityEngine;

public class CandidateAutoElectEffect : BaseEffect {

}
