/*
 * Holds the five navigation grid items and exposes them through a static instance, so other code
 * can switch each one's interactability. A toggle whose field is unassigned does nothing.
 */
using UnityEngine;

public class NavigationPanel : MonoBehaviour {

  public static NavigationPanel instance { get; private set; }

  [SerializeField]
  private NavigationGridItem shopNav;
  [SerializeField]
  private NavigationGridItem lobbiesNav;
  [SerializeField]
  private NavigationGridItem candidateNav;
  [SerializeField]
  private NavigationGridItem upgradesNav;
  [SerializeField]
  private NavigationGridItem moreNav;

  /* Unity Callbacks */

  private void Awake( ) {
    // The first panel to wake becomes the instance, and any later one only logs a warning.
    if ( instance == null ) {
      instance = this;
    }
    else {
      Debug.LogWarning( "Multiple NavigationPanel detected." );
    }
  }

  private void OnDestroy( ) {
    // Clearing the static lets a panel created later register itself in its own Awake.
    instance = null;
  }

  /* API */

  public void ToggleShopNav( bool interactable ) {
    if ( shopNav ) {
      shopNav.ToggleInteractibility( interactable );
    }
  }

  public void ToggleLobbiesNav( bool interactable ) {
    if ( lobbiesNav ) {
      lobbiesNav.ToggleInteractibility( interactable );
    }
  }

  public void ToggleCandidateNav( bool interactable ) {
    if ( candidateNav ) {
      candidateNav.ToggleInteractibility( interactable );
    }
  }

  public void ToggleUpgradesNav( bool interactable ) {
    if ( upgradesNav ) {
      upgradesNav.ToggleInteractibility( interactable );
    }
  }

  public void ToggleMoreNav( bool interactable ) {
    if ( moreNav ) {
      moreNav.ToggleInteractibility( interactable );
    }
  }
}
