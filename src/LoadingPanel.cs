/*
 * Drives the loading screen. Awake resets it to the default background, empty texts, a zero bar
 * and a hidden start button container, and Start fills in the build info text. Each frame, if
 * anything has subscribed to the static OnUpdateProgressBar event, the bar is shown and the
 * handlers are called with this panel so they can set its value. With no subscribers the bar is
 * hidden. The start handlers hide the start menu, and the muted variant first turns off both music
 * and sound.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Alvedex;

public class LoadingPanel : MonoBehaviour {

  public static event Action<LoadingPanel> OnUpdateProgressBar;

  public GameObject defaultBackground;
  public GameObject switchModeBackground;
  public Text loadingText;
  public Text buildVersionText;
  public Slider loadingBar;
  public GameObject startButtonContainer;

  /* Unity Callbacks */

  private void Awake( ) {
    if ( defaultBackground ) {
      defaultBackground.SetActive( true );
    }
    if ( switchModeBackground ) {
      switchModeBackground.SetActive( false );
    }
    if ( loadingText ) {
      loadingText.text = string.Empty;
    }
    if ( buildVersionText ) {
      buildVersionText.text = string.Empty;
    }
    if ( loadingBar != null ) {
      loadingBar.value = 0.0f;
    }
    ToggleStartButtonContainer( false );
  }

  private void Start( ) {
    Populate( );
  }

  private void Update( ) {
    if ( loadingBar != null ) {
      // Whether the bar shows depends only on whether the event has a subscriber, not on the bar's
      // value.
      if ( OnUpdateProgressBar != null ) {
        loadingBar.gameObject.SetActive(true);
        OnUpdateProgressBar( this );
      }
      else if ( OnUpdateProgressBar == null && loadingBar.gameObject.activeInHierarchy == true) {
        loadingBar.gameObject.SetActive(false);
      }
    }
  }
  
  /* Helpers */

  private void Populate( ) {
    string infoText = UnityCloudBuildManifest.GetInfoText( );
    if ( buildVersionText ) {
      buildVersionText.text = infoText;
    }
  }

  public void SetBackground( bool useDefaultBackground ) {
    if ( defaultBackground ) {
      defaultBackground.SetActive( useDefaultBackground );
    }
    if ( switchModeBackground ) {
      // When both objects are assigned, exactly one background is active.
      switchModeBackground.SetActive( useDefaultBackground == false );
    }
  }

  public void SetLoadingText( string key, Dictionary<string, string> replacements = null ) {
    if ( loadingText ) {
      // The key is looked up with the "LoadingMessage_" prefix.
      loadingText.text = LocalizationManager.instance.GetPrefixedText( key, "LoadingMessage_", replacements );
    }
    if ( loadingBar != null ) {
      // Each new message resets the bar to zero, so progress restarts for each loading step.
      loadingBar.value = 0.0f;
    }
  }

  /* Click Handler - Start Button*/

  public void ToggleStartButtonContainer( bool enabled ) {
    if ( startButtonContainer ) {
      startButtonContainer.SetActive( enabled == true );
    }
  }

  public void OnStartClick( ) {
    UIManager.instance.HideStartMenu( );
  }

  public void OnStartMutedClick( ) {
    // The mute is saved in the user settings and also applied to the audio right away, before the
    // menu closes.
    UserGameSettingsManager.instance.muteBGM = true;
    UserGameSettingsManager.instance.muteSFX = true;
    AudioManager.instance.MuteBGM( true );
    AudioManager.instance.MuteSFX( true );
    UIManager.instance.HideStartMenu( );
  }
}
