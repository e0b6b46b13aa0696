/*
 * Player settings: the buy amount choice, number notation and audio mute toggles.
 */
using UnityEngine;

public class GameSettingsModel : BaseModel
{
    public int buyAmountIndex = 0;
    public bool scientificNotation = false;
    public bool muteBGM = false;
    public bool muteSFX = false;
}
