using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Alvedex;

/// <summary>
/// Seat strip showing a window of levels around the current one, with highlights that move across
/// thirds of election progress.
/// </summary>
public class CandidateProgressPanel : MonoBehaviour {

  /// <summary>
  /// Progress is a percent in 0-100, so these split it into thirds.
  /// </summary>
  private const float ONE_THIRD = 33f;
  private const float TWO_THIRDS = 66f;

  [SerializeField]
  private RectTransform backgroundWeb;
  [SerializeField]
  private RectTransform backgroundMobile;
  [SerializeField]
  private RectTransform edgeGradients;
  [SerializeField]
  private RectTransform infoPanel;
  [SerializeField]
  private Text infoHeader;
  [SerializeField]
  private float hideOffset = 200f;
  [SerializeField]
  private Text infoSeatText;
  [SerializeField]
  private Text currentSeatText;
  [SerializeField]
  private RectTransform progressBar;
  [SerializeField]
  private GridLayoutGroup gridLayout;

  [SerializeField]
  private int numGridItems = 7;
  [SerializeField]
  private CandidateProgressGridItem gridItemPrefab;

  private Dictionary<int, CandidateProgressGridItem> m_gridItems = new Dictionary<int, CandidateProgressGridItem>( );
  private bool m_animatingLevelUp = false;

  private Vector3 m_infoPanelOriginalPosition;
  private Vector3 m_progressBarOriginalPosition;

  private int m_lastUpdateLevel;
  private float m_lastUpdateProgressPercent;
  private int m_firstGridItemLevel;
  private int m_lastGridItemLevel; // inclusive

  private void Awake( ) {
    if ( backgroundWeb ) {
      backgroundWeb.gameObject.SetActive( UIManager.instance.uiType == UIType.Desktop );
    }
    if ( backgroundMobile ) {
      backgroundMobile.gameObject.SetActive( UIManager.instance.uiType == UIType.Mobile );
    }
    if ( edgeGradients ) {
      edgeGradients.gameObject.SetActive( UIManager.instance.uiType == UIType.Desktop );
    }
    if ( infoPanel ) {
      // Store the starting position of the info panel container and move it below it (for the slide up animation)
      m_infoPanelOriginalPosition = infoPanel.localPosition;
      // Starts the info panel hideOffset above its home so AnimateInfoPanelIn can slide it into
      // place.
      infoPanel.localPosition = new Vector3( m_infoPanelOriginalPosition.x, m_infoPanelOriginalPosition.y + hideOffset, m_infoPanelOriginalPosition.z );
      infoPanel.gameObject.SetActive( true );
    }
    if ( progressBar ) {
      // Store the starting position of the progress bar
      m_progressBarOriginalPosition = progressBar.localPosition;
      progressBar.gameObject.SetActive( true );
    }
  }

  private void Update( ) {
    // Grid / Bar Highlights
    if ( m_animatingLevelUp == false && GameManager.IsReady( ) ) {
      bool needsRefresh = false;

      int candidateLevel = CandidateManager.instance.GetCandidateLevel( );
      float electionProgressPercent = CandidateManager.instance.electionProgressPercent;
      // Only threshold crossings within one level refresh; a level change is left to Populate or
      // AnimateLevelUp.
      if ( candidateLevel == m_lastUpdateLevel ) {
        if ( electionProgressPercent >= ONE_THIRD && m_lastUpdateProgressPercent < ONE_THIRD ) {
          needsRefresh = true;
        }
        else if ( electionProgressPercent >= TWO_THIRDS && m_lastUpdateProgressPercent < TWO_THIRDS ) {
          needsRefresh = true;
        }
        if ( needsRefresh ) {
          RefreshHighlightState( CandidateManager.instance.GetCandidateLevel( ), electionProgressPercent );
        }
      }
      m_lastUpdateLevel = candidateLevel;
      m_lastUpdateProgressPercent = electionProgressPercent;
    }
  }

  public void Populate( ) {
    // Grid - current seat text
    int candidateLevel = CandidateManager.instance.GetCandidateLevel( );
    if ( currentSeatText ) {
      currentSeatText.text = CandidateManager.instance.GetSeatNameLocalized( candidateLevel );
    }
    
    // Grid - create grid items
    if ( gridLayout ) {
      // Destroy existing
      GameObjectUtil.DestroyChildren( gridLayout.gameObject );
      m_gridItems.Clear();

      // Create grid items around current seat level
      if ( gridItemPrefab && numGridItems > 0 ) {
        // Centers the current level, e.g. 7 items gives offset 3, so level 10 shows 7..13; near
        // level 0 the window is clamped and starts at 0.
        int centerGridItemOffset = Mathf.FloorToInt( numGridItems / 2.0f );
        m_firstGridItemLevel = Mathf.Max( candidateLevel - centerGridItemOffset, 0 );
        m_lastGridItemLevel = m_firstGridItemLevel + ( numGridItems - 1 );
        for ( int i = m_firstGridItemLevel; i <= m_lastGridItemLevel; ++i ) {
          AddGridItem( i );
        }

        // Refresh highlight state
        RefreshHighlightState( candidateLevel, CandidateManager.instance.electionProgressPercent );

        // fixes an issue w layout during initial show of Candidate/Seat dialog
        RectTransform content = gridLayout.GetComponent<RectTransform>( );
        // Resets horizontal scroll left by earlier slide tweens so a rebuilt grid starts
        // unshifted.
        content.anchoredPosition = new Vector2( 0f, content.anchoredPosition.y );
      }
    }

    m_lastUpdateLevel = candidateLevel;
    m_lastUpdateProgressPercent = CandidateManager.instance.electionProgressPercent;
  }

  public void RefreshHighlightState( int currentLevel, float progressPercent ) {
    // Only the current level and its neighbours can carry a highlight; each is reset to None
    // unless it qualifies below.
    int firstGridItemLevel = Mathf.Max( currentLevel - 1, 0 ); // 1 left of current level
    int lastBarItemLevel   = currentLevel + 1;  // 1 right of current level
    for ( int i = firstGridItemLevel, n = lastBarItemLevel; i <= n; ++i ) {
      CandidateProgressGridItem barItem = null;
      if ( m_gridItems.TryGetValue(i, out barItem) && barItem != null ) {
        CandidateProgressGridItem.HighlightState state = CandidateProgressGridItem.HighlightState.None;
        // Below one third the current item is centred, in the middle third it leans right, and
        // from two thirds the next item leans left.
        if ( i == currentLevel ) {
          if ( progressPercent < ONE_THIRD ) {
            state = CandidateProgressGridItem.HighlightState.Center;
          }
          else if ( progressPercent >= ONE_THIRD && progressPercent < TWO_THIRDS )
          {
            state = CandidateProgressGridItem.HighlightState.Right;
          }
        }
        else if ( i == currentLevel + 1 ) {
          if ( progressPercent >= TWO_THIRDS ) {
            state = CandidateProgressGridItem.HighlightState.Left;
          }
        }
        barItem.SetHighlightState( state );
      }
      else {
        Debug.LogWarning("CandidateProgressGridItem missing for level "+i);
      }
    }
  }

  private void AddGridItem( int level ) {
    // Duplicate levels are logged and skipped, keeping one item per level key.
    if ( m_gridItems.ContainsKey( level ) == false ) {
      GameObject newGridItemObj = UIUtil.AddChild( gridLayout.gameObject, gridItemPrefab.gameObject);
      CandidateProgressGridItem newGridItem = newGridItemObj.GetComponent<CandidateProgressGridItem>(); 
      if ( newGridItem ) {
        newGridItem.Populate( level, CandidateProgressGridItem.HighlightState.None );
      }
      // Add to dictionary
      m_gridItems.Add( level, newGridItem );
    }
    else {
      Debug.LogWarning("CandidateProgressGridItem has already been created for level "+level);
    }
  }

  public IEnumerator AnimateInfoPanelIn( ) {
    LeanTween.moveLocalY( infoPanel.gameObject, m_infoPanelOriginalPosition.y, 0.2f ).setEase( LeanTweenType.easeInExpo ).setUseEstimatedTime( true );
    // Waits the 0.2 s tween plus 0.2 s padding so the next step starts after the slide settles.
    yield return new WaitForSeconds( 0.2f + 0.2f );
  }

  public IEnumerator AnimateInfoPanelOut( ) {
    LeanTween.moveLocalY( infoPanel.gameObject, m_infoPanelOriginalPosition.y + hideOffset, 0.2f ).setEase( LeanTweenType.easeInExpo ).setUseEstimatedTime( true );
    yield return new WaitForSeconds( 0.2f + 0.2f );
  }

  public IEnumerator AnimateProgressBarIn( ) {
    LeanTween.moveLocalY( progressBar.gameObject, m_progressBarOriginalPosition.y, 0.2f ).setEase( LeanTweenType.easeInExpo ).setUseEstimatedTime( true );
    yield return new WaitForSeconds( 0.2f + 0.2f );
  }

  public IEnumerator AnimateProgressBarOut( ) {
    LeanTween.moveLocalY( progressBar.gameObject, m_progressBarOriginalPosition.y + hideOffset, 0.2f ).setEase( LeanTweenType.easeInExpo ).setUseEstimatedTime( true );
    yield return new WaitForSeconds( 0.2f + 0.2f );
  }

  /// <summary>
  /// Level-up sequence: hide bar, show elected panel, wait, hide panel, update seat text, show bar,
  /// then slide the grid.
  /// </summary>
  public IEnumerator AnimateLevelUp( ) {
    m_animatingLevelUp = true;
    // The candidate level is read before it advances, so the upcoming seat is current + 1.
    int newLevel = CandidateManager.instance.GetCandidateLevel( ) + 1;

    // From top to bottom: Slide up PROGRESS UI (panel & bar), wait a sec, slide in ELECTED UI, wait a sec, slide out ELECTED UI, set current seat text to new seat, slide down PROGRESS UI
    if ( infoPanel ) {

      yield return StartCoroutine( AnimateProgressBarOut( ) );
      
      // Update & Animate In seat name on info panel
      if ( infoHeader ) {
        string headerLocKey = "candidate_info_header_elected";
        if ( GameManager.instance.gameMode == GameMode.UserEvent && UserEventManager.instance.HasActivatedEvent( ) ) {
          // In an activated user event the header key gets the template name appended, so each
          // template needs its own localized key.
          headerLocKey = headerLocKey + "_" + UserEventManager.instance.GetActivatedTemplateName( );
        }
        infoHeader.text = LocalizationManager.instance.GetText( headerLocKey ).ToUpper( );
      }
      string newSeatName = CandidateManager.instance.GetSeatNameLocalized( newLevel );
      if ( infoSeatText ) {
        infoSeatText.text = newSeatName;
      }
      yield return StartCoroutine( AnimateInfoPanelIn( ) );

      // Wait
      yield return new WaitForSeconds( 1.0f );

      // Slide out info panel elected new seat UI
      yield return StartCoroutine( AnimateInfoPanelOut( ) );

      // Reset current seat text after SIOP slides out
      if ( currentSeatText ) {
        currentSeatText.text = newSeatName;
      }

      yield return StartCoroutine( AnimateProgressBarIn( ) );

    }

    // Animate grid
    StartCoroutine( AnimateGrid( ) );

    // reset values
    m_lastUpdateLevel = newLevel;
    // Progress restarts at zero for the new level, so Update will detect the first-third crossing
    // afresh.
    m_lastUpdateProgressPercent = 0.0f;
    m_animatingLevelUp = false;
  }

  public IEnumerator AnimateGrid( ) {
    // Grid - create grid items
    if ( gridLayout && gridItemPrefab && numGridItems > 0 ) {
      int currentLevel = CandidateManager.instance.GetCandidateLevel() + 1;
      float centerGridItemOffset = Mathf.FloorToInt( numGridItems / 2.0f );

      // Grid - Add Item
      // Only add grid item if we have room to display it (only when the first grid item's level is not at its least * NOR * when we're not at the center)
      if ( m_firstGridItemLevel > 1 || currentLevel > centerGridItemOffset ) {
        // - Calc index
        m_lastGridItemLevel++;
        // - Create grid item at next position in grid
        AddGridItem( m_lastGridItemLevel );
        // - Wait to finish creating new grid item (otherwise next grid item will drop down)
        yield return null;
        // - Slide left
        float beginXTween = gridLayout.transform.localPosition.x;
        float endXTween = beginXTween - gridLayout.cellSize.x;
        LeanTween.moveLocalX(gridLayout.gameObject, endXTween, 0.3f).setEase(LeanTweenType.easeInExpo).setUseEstimatedTime(true);
        // - Wait to finish slide
        yield return new WaitForSeconds(0.2f + 0.3f);
      }

      // Grid - center initial star
      RefreshHighlightState( currentLevel, 0f );

      // Grid - wait to finishing seat items in a line to celebrate lvl up
      yield return new WaitForSeconds(0.5f); 
    }
  }

  public void OnInfoClick( ) {
    GameHelpDialog dialogScript = MonoBehaviourSingleton<DialogManager>.instance.StackDialog<GameHelpDialog>(true);
    dialogScript.Populate("basics");
  }
}
