/*
 * Drives the points bar every frame once the game is ready, refreshing points, staffers, premium,
 * buy amount and the ad container. Visibility of several containers depends on the UI type, on
 * which dialogs are shown and on the dialog currently selected in the optional scroll snap. Other
 * code can hide the ad and buy amount containers through the toggle methods, and the next Update
 * applies those flags. Awake registers an elected callback on CandidateManager that plays an
 * animator trigger, and OnDestroy removes it.
 */
using UnityEngine;
using UnityEngine.UI;
using Alvedex;

public class PointsPanel : MonoBehaviour {

  public static PointsPanel instance { get; private set;  }

  [SerializeField]
  private Text pointsLabel;
  [SerializeField]
  private GameObject adContainer;
  [SerializeField]
  private GameObject buyAmountContainer;
  [SerializeField]
  private Text buyAmountLabel;
  [SerializeField]
  private GameObject staffersContainer;
  [SerializeField]
  private Text staffersLabel;
  [SerializeField]
  private GameObject premiumContainer;
  [SerializeField]
  private Text premiumLabel;

  // Optional: if set we use it to determine whether to show or hide buy amount container when swiping from lobbies to candidate
  [SerializeField]
  private UIScrollRectSnap scrollRectSnap;

  // Optional: if set we have animations when elected
  [SerializeField]
  private Animator pointsPanelAnimator;

  /// <summary>
  /// Both flags start true and are only read in Update, so a toggle takes effect on the next frame.
  /// </summary>
  private bool m_adsVisible = true;
  private bool m_buyAmountVisible = true;

  private int m_animatorParameterElected = Animator.StringToHash( "Elected" );

  /* Unity Callbacks */

  private void Awake( ) {
    if ( instance == null ) {
      instance = this;
    }
    else {
      Debug.LogWarning( "Multiple PointsPanel detected." );
    }

    // Removed again in OnDestroy, so CandidateManager does not keep calling back into a destroyed
    // panel.
    CandidateManager.instance.onCandidateElectedCallbacks += OnElected;
  }

  private void Start( ) {
    // One refresh from Start fills the labels before the first frame.
    Update( );
  }

  private void OnDestroy( ) {
    CandidateManager.instance.onCandidateElectedCallbacks -= OnElected;
    instance = null;
  }

  private void Update( ) {
    if ( GameManager.IsReady( ) ) {
      UpdatePoints( );
      UpdateStaffers( );
      UpdatePremium( );
      UpdateBuyAmount( );
      UpdateAd( );
    }
  }

  /* Update UI */

  private void UpdatePoints( ) {
    if ( pointsLabel != null ) {
      BigInteger points = ResourceManager.instance.GetResource( "Points" );
      // The value is abbreviated to 3 and shown with a "$" prefix.
      pointsLabel.text = "$" + BigIntegerUtil.Abbreviate( points, 3, false );
    }
  }

  private void UpdateStaffers( ) {
    if ( staffersContainer != null ) {
      bool visible = false;

      BigInteger staffers = GameplayStatManager.instance.GetGameplayStatValue( "staffers" );
      // With zero or fewer staffers the container stays hidden on every UI type.
      if ( staffers > 0 ) {

        // Show for all web
        if ( UIManager.instance.uiType == UIType.Desktop ) {
          visible = true;
        }

        // Show only for mobile when seat of power is open
        else if ( UIManager.instance.uiType == UIType.Mobile ) {
          // On mobile it shows only when the candidate or upgrades dialog is displayed in the
          // grid.
          if ( CandidateDialog.instance && UIManager.instance.IsDialogDisplayedInGrid( CandidateDialog.instance ) ) {
            visible = true;
          }
          else if ( UpgradesDialog.instance && UIManager.instance.IsDialogDisplayedInGrid( UpgradesDialog.instance ) ) {
            visible = true;
          }
        }

      }

      staffersContainer.SetActive( visible );
      
      // The label is only rewritten while the container is visible.
      if ( visible == true && staffersLabel != null ) {
        staffersLabel.text = BigIntegerUtil.Abbreviate( staffers, 3, true );
      }
    }
  }
    
  private void UpdatePremium( ) {
    if ( premiumLabel != null ) {
      BigInteger premium = ResourceManager.instance.GetResource( "Premium" );
      premiumLabel.text = BigIntegerUtil.Abbreviate( premium, 3, false );
    }
    if ( premiumContainer && scrollRectSnap ) {
      // With no selected dialog the premium container is hidden; otherwise it follows that
      // dialog's showPremiumContainer flag.
      bool visible = scrollRectSnap.selectedDialog ? scrollRectSnap.selectedDialog.showPremiumContainer : false;
      premiumContainer.SetActive( visible );
    }
  }

  private void UpdateBuyAmount( ) {
    if ( buyAmountLabel != null ) {
      int buyAmount = ResourceManager.instance.buyAmount;
      // BUY_MAX shows the max label. Any other amount is substituted into the text, so 10 fills
      // "amount" with "10".
      if ( buyAmount == ResourceManager.BUY_MAX ) {
        buyAmountLabel.text = LocalizationManager.instance.GetText( "BuyMaxLabel" );
      }
      else {
        buyAmountLabel.text = LocalizationManager.instance.GetText( "BuyAmountLabel", new System.Collections.Generic.Dictionary<string, string>{ { "amount", $"{buyAmount}" } } );
      }
    }

    // Visible if the LobbiesDialog is open or during the tween-between
    if ( scrollRectSnap && buyAmountContainer ) {
      bool visible = false;
      if ( scrollRectSnap.selectedDialog != null ) {
        // The container needs both the selected dialog's flag and the flag set by ToggleBuyAmount.
        visible = scrollRectSnap.selectedDialog.showMaxBuyButton && m_buyAmountVisible;
      }
      buyAmountContainer.SetActive( visible );
    }
  }

  private void UpdateAd( ) {
    if ( adContainer != null ) {
      adContainer.SetActive( m_adsVisible );
    }
  }

  /* API */

  public void ToggleAd( bool visible ) {
    m_adsVisible = visible;
  }

  public void ToggleBuyAmount( bool visible ) {
    m_buyAmountVisible = visible;
  }

  public void OnBuyAmountClick( ) {
    ResourceManager.instance.ChangeBuyAmount( );
    // Runs after ChangeBuyAmount, so the analytics event records the new amount.
    AnalyticsHelper.TrackNavActionEvent( this.GetType().ToString(), "Lobby Buy Amount Button", null, AnalyticsHelper.NAV_ACTION_CLICKED, ResourceManager.instance.buyAmount.ToString( ) );
  }

  public void OnElected( ) {
    if ( pointsPanelAnimator ) {
      // Resetting first clears any trigger still pending, so the animation fires once per
      // election.
      pointsPanelAnimator.ResetTrigger( m_animatorParameterElected );
      pointsPanelAnimator.SetTrigger( m_animatorParameterElected );
    }
  }
  
  /* Tooltips */

  public void ShowStafferToolTip( ) {
    if ( staffersContainer != null ) {
      // Values are read when the tooltip opens, so it shows the current staffer count and bonus.
      BigInteger staffers = GameplayStatManager.instance.GetGameplayStatValue( "staffers" );
      BigInteger stafferBonus = GameplayStatManager.instance.GetGameplayStatValue( "staffer_bonus" );
      var replacements = new System.Collections.Generic.Dictionary<string, string>( );
      replacements.Add( "count", BigIntegerUtil.Abbreviate( staffers, 3, true ) );
      replacements.Add( "bonus", BigIntegerUtil.Abbreviate( stafferBonus, 3, true ) );
      ToolTipManager.instance.ShowToolTip( staffersContainer, LocalizationManager.instance.GetText( "ToolTip_Staffers", replacements ), ToolTipAlignment.Bottom );
    }
  }
}
