/*
 * Each frame this button shows the remaining stackable ad bonus time in a timer label and sets an
 * animator bool while any time is left. A click checks whether a video ad is available and opens
 * either a confirm dialog or an "ads unavailable" alert. The confirm dialog's accept callback
 * plays a stackable ad, and after each successful view it reopens the dialog in the rewatch flow.
 * The user can keep watching ads this way until they close the dialog or an ad fails.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Alvedex;

public class AdButton : MonoBehaviour {

  [SerializeField]
  private Text timerText;
  [SerializeField]
  private Animator animator;

  /// <summary>
  /// The parameter name is hashed once per instance, so SetBool does not hash the string on every
  /// frame.
  /// </summary>
  private int m_animatorParameterAdActive = Animator.StringToHash( "AdActivated" );

  private void Start( ) {
    // Runs one refresh from Start so the label and animator match the bonus state before the first
    // frame's Update.
    Update( );
  }

  private void Update( ) {
    // While the game is not ready, or when no timer label is assigned, neither the label nor the
    // animator is touched.
    if ( GameManager.IsReady( ) && timerText != null ) {

      int bonusTimeRemaining = AdManager.instance.GetBonusTimeRemaining( AdType.Stackable );
      // Zero or negative remaining time clears the label and turns the animator flag off.
      if ( bonusTimeRemaining > 0 ) {
        timerText.text = TimeUtil.FormatTime( bonusTimeRemaining );
        UpdateAdAnimatorAdActiveParameter( true );
      }
      else {
        timerText.text = string.Empty;
        UpdateAdAnimatorAdActiveParameter( false );
      }
    }
  }

  private void UpdateAdAnimatorAdActiveParameter( bool adActive ) {
    if ( animator ) {
      animator.SetBool( m_animatorParameterAdActive, adActive );
    }
  }

  /* Click Handler */
  public void OnClick( ) {
    AnalyticsHelper.TrackNavActionEvent( this.GetType().ToString(), "Video Ad Button", null, AnalyticsHelper.NAV_ACTION_CLICKED, null );
    
    // Don't play ad if missing
    if ( AdManager.instance.IsVideoAdAvailable( ) ) {
      // Passing false selects the first-view wording; only the success callback below reopens the
      // dialog with true.
      DisplayFancyAdConfirmDialog( false );
    }
    else {
      // Indicate errors like this...
      string alertSamMessage = LocalizationManager.instance.GetText( "AlertMessage_AdsUnavailable" );
      DialogHelper.DisplayFancyAlert( UncleSamState.Neutral_Idle, alertSamMessage );
    }
  }
  
  public void DisplayFancyAdConfirmDialog( bool rewatchAdFlow ) {
    FancyConfirmAdDialog confirmDialog = DialogManager.instance.StackDialog<FancyConfirmAdDialog>( true );
    if ( confirmDialog ) {
      List<BaseEffect> multiplierEffects = EffectManager.instance.GetEffectsByType( "MultiplyAdInvestmentBonusEffect" );
      // Any effect of that type shows "3", and a null or empty list shows "2".
      string adMultiplier = ( multiplierEffects != null && multiplierEffects.Count > 0 ) ? "3" : "2";
      int numAdsRemaining = AdManager.instance.NumRemainingStackableAds();
      // A count of zero or less inside the grace period is replaced by the configured maximum. For
      // example, 0 remaining with a maximum of 5 shows 5 and takes the normal view path.
      numAdsRemaining = ( numAdsRemaining <= 0 && AdManager.instance.WithinStackableAdsGracePeriod() ) ? AdManager.instance.config.maxStackableAds : numAdsRemaining;
      Dictionary<string, string> replacements = new Dictionary< string, string>(){
        { "multiplier", adMultiplier },
        { "adsRemaining", $"{numAdsRemaining}" },
      };
      UncleSamState samStateOnPresent;
      string confirmLabelText = string.Empty;
      if ( numAdsRemaining > 0 ) {
        if ( rewatchAdFlow ) {
          samStateOnPresent = UncleSamState.CTA_Idle;
          confirmLabelText  = LocalizationManager.instance.GetText( "ConfirmMessage_ViewAdAgain", replacements );
        }
        else {
          samStateOnPresent = UncleSamState.Neutral_Idle;
          confirmLabelText  = LocalizationManager.instance.GetText( "ConfirmMessage_ViewAd", replacements );
        }
      }
      else {
        samStateOnPresent = UncleSamState.Aggressive_Idle;
        confirmLabelText  = LocalizationManager.instance.GetText( "ConfirmMessage_NoAdViewsRemaining", replacements ); 
      }
      // The last argument tells the dialog that no views remain, and it matches the branch that
      // picked the no-views message.
      confirmDialog.Populate( new ConfirmDialog.Options {
        messageText = confirmLabelText,
        acceptButtonCallback = () => {
          // After a failed ad nothing happens. After a success the method calls itself, so the
          // dialog reappears with the rewatch text and a fresh count.
          AdManager.instance.PlayVideoAd( AdType.Stackable, ( success ) => {
            if ( success ) {
              DisplayFancyAdConfirmDialog( rewatchAdFlow: true );
            }
          } );
        },
        forceClose = true
      },
      samStateOnPresent,
      numAdsRemaining <= 0
      );
    }
  }
}
