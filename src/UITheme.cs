/*
 * Tints the Image on the same object by candidate alignment or game mode. Awake caches the Image
 * and subscribes UpdateTheme to CandidateManager's alignment callbacks, which OnDestroy removes
 * again. Start runs a coroutine that applies the theme immediately and once more after GameManager
 * reports initialized.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Alvedex;

[RequireComponent(typeof(Image))]
public class UITheme : MonoBehaviour
{
    // Variables
    // -------------------------------------------
    [SerializeField] public Color defaultColor;
    [SerializeField] public Color conservative;
    [SerializeField] public Color liberal;

    [SerializeField] public bool useUserEventColor = false;
    [SerializeField] public Color userEvent;

    [SerializeField] public float alpha = 1f;

    // Getters/Setters
    // -------------------------------------------
    public Image image { get; private set; }

    // Functions
    // -------------------------------------------
    private void Awake()
    {
        image = GetComponent<Image>();

        MonoBehaviourSingleton<CandidateManager>.instance.onAlignmentUpdatedCallbacks += UpdateTheme;
    }

    private void Start()
    {
        StartCoroutine(Populate());
    }

    private void OnDestroy()
    {
        StopAllCoroutines();

        MonoBehaviourSingleton<CandidateManager>.instance.onAlignmentUpdatedCallbacks -= UpdateTheme;

        image = null;
    }

    // Populate
    private IEnumerator Populate()
    {
        UpdateTheme();

        // Yields one frame per check, so the second UpdateTheme runs in the first frame
        // GameManager reports initialized.
        while (!MonoBehaviourSingleton<GameManager>.instance.initialized)
        {
            yield return null;
        }

        UpdateTheme();
    }

    public void UpdateTheme()
    {
        // image is cleared in OnDestroy, so a late call does nothing.
        if (image != null)
        {
            // Priority is the user-event colour when enabled in UserEvent mode, then conservative,
            // then liberal, else defaultColor; alignments are read only once CandidateManager is
            // initialized.
            Color color = defaultColor;

            // If we are using the user event color and its user event mode
            if(useUserEventColor && MonoBehaviourSingleton<GameManager>.instance.gameMode == GameMode.UserEvent)
            {
                color = userEvent;
            }
            else if (MonoBehaviourSingleton<CandidateManager>.instance.initialized)
            {
                if (MonoBehaviourSingleton<CandidateManager>.instance.HasAlignment("conservative"))
                    color = conservative;
                else if (MonoBehaviourSingleton<CandidateManager>.instance.HasAlignment("liberal"))
                    color = liberal;
            }

            // The configured alpha replaces the chosen colour's own: alpha 0.5 with an opaque
            // conservative colour gives that colour at half opacity.
            color.a = alpha;

            if(image.color != color)
                image.color = color;
        }
    }

}
