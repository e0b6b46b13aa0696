/*
 * Works like the stackable ad button but for ad-hoc ads: each frame it shows the ad-hoc bonus
 * timer and sets an animator flag. When enabled, it loads the last presented timestamp from
 * AdManager and logs an impression. A click presents an ad-hoc ad only when no ad-hoc bonus is
 * running and a video ad is available. Every click then stores the current server time through
 * AdManager.
 */
using Alvedex;
using UnityEngine;
using UnityEngine.UI;
  
public class AdHocAdButton : MonoBehaviour {
  
  [SerializeField]
  private Text timerText;
  [SerializeField]
  private Animator animator;
  
  public int lastButtonClickTime = 0;

  private int m_animatorParameterAdActive = Animator.StringToHash( "AdActivated" );
  
  private void Start( ) {
    Update( );
  }

  private void OnEnable( ) {
    // Reading the stored timestamp keeps the click time across disable and enable, because
    // AdManager holds the value.
    lastButtonClickTime = AdManager.instance.GetAdHocLastPresentedTimestamp();
    AnalyticsHelper.TrackNavActionEvent( this.GetType().ToString(), "AdHoc Ad Button", null, AnalyticsHelper.NAV_ACTION_IMPRESSION, null );
  }
  
  private void Update( ) {
    if ( GameManager.IsReady( ) && timerText != null ) {

      int bonusTimeRemaining = AdManager.instance.GetBonusTimeRemaining( AdType.AdHoc);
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
    AnalyticsHelper.TrackNavActionEvent( this.GetType().ToString(), "AdHoc Ad Button", null, AnalyticsHelper.NAV_ACTION_CLICKED, null );
    // While an ad-hoc bonus is active, the check-back dialog is shown and no ad is presented.
    if ( AdManager.instance.IsBonusActive( AdType.AdHoc ) == false ) {
      if ( AdManager.instance.IsVideoAdAvailable( ) ) {
        AdManager.instance.PresentAdHocAd();
      }
      else {
        // Indicate errors like this...
        string alertSamMessage = LocalizationManager.instance.GetText( "AlertMessage_AdsUnavailable" );
        DialogHelper.DisplayFancyAlert( UncleSamState.Neutral_Idle, alertSamMessage );
      }
    }
    else {
      DisplayCheckBackLaterDialog();
    }
    // Recorded on every click, whichever branch ran, including when no ad was available.
    lastButtonClickTime = TimeManager.instance.serverTime;
    AdManager.instance.SetAdHocLastPresentedTimestamp( lastButtonClickTime );
  }
  
  static UnityEngine.Events.UnityAction beh;
  
  public void DisplayCheckBackLaterDialog( ) {
    UncleSamState samState;
    string message;
    message  = "Please wait for the current bonus to expire";
    samState = UncleSamState.Aggressive_Idle;
    DialogHelper.DisplayFancyAlert( samState, message, () => {} );
  }

}
