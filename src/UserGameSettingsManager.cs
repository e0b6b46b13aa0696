/*
 * Exposes four fields of the game settings model held on the current user model as read/write
 * properties. Each getter falls back to 0 or false when no user or settings model is found. Each
 * setter silently does nothing in that case. Writes change the model in place, with no save step
 * here.
 */
using UnityEngine;
using Alvedex;

public class UserGameSettingsManager : MonoBehaviourSingleton<UserGameSettingsManager>
{
    /// <summary>
    /// forceDefault is passed straight to GetUser and may return null, which every caller handles.
    /// </summary>
    private GameSettingsModel GetGameSettings(bool forceDefault)
    {
        GameSettingsModel gameSettings = null;
        
        UserModel user = UserManager.instance.GetUser(forceDefault);
        if (user != null)
        {
            gameSettings = user.gameSettings;
        }

        return gameSettings;
    }

    /**********************************************/
    // Game Settings Properties
    /**********************************************/

    public int buyAmountIndex
    {
        get
        {
            int value = 0;

            // Only this property passes false. The three flags below pass true, so their values
            // may come from a different user model than this index.
            GameSettingsModel gameSettings = GetGameSettings(false);
            if (gameSettings != null)
            {
                value = gameSettings.buyAmountIndex;
            }

            return value;
        }
        set
        {
            GameSettingsModel gameSettings = GetGameSettings(false);
            if (gameSettings != null)
            {
                // The value is stored as given, with no range check against any list of buy
                // amounts.
                gameSettings.buyAmountIndex = value;
            }
        }
    }

    public bool scientificNotation
    {
        get
        {
            bool value = false;

            // Reads and writes through GetGameSettings(true). With no user model, the getter
            // returns false and the setter has no effect.
            GameSettingsModel gameSettings = GetGameSettings(true);
            if (gameSettings != null)
            {
                value = gameSettings.scientificNotation;
            }

            return value;
        }
        set
        {
            GameSettingsModel gameSettings = GetGameSettings(true);
            if (gameSettings != null)
            {
                gameSettings.scientificNotation = value;
            }
        }
    }

    public bool muteBGM
    {
        get
        {
            bool value = false;

            GameSettingsModel gameSettings = GetGameSettings(true);
            if (gameSettings != null)
            {
                value = gameSettings.muteBGM;
            }

            return value;
        }
        set
        {
            GameSettingsModel gameSettings = GetGameSettings(true);
            if (gameSettings != null)
            {
                gameSettings.muteBGM = value;
            }
        }
    }

    public bool muteSFX
    {
        get
        {
            bool value = false;

            GameSettingsModel gameSettings = GetGameSettings(true);
            if (gameSettings != null)
            {
                value = gameSettings.muteSFX;
            }

            return value;
        }
        set
        {
            GameSettingsModel gameSettings = GetGameSettings(true);
            if (gameSettings != null)
            {
                gameSettings.muteSFX = value;
            }
        }
    }
}
