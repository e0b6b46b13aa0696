using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Alvedex;

/// <summary>
/// A MonoBehaviour singleton managing references and functions related to the game's user interface.
/// </summary>
public class UIManager : MonoBehaviour
{
    /// <summary>
    /// The UI type of this manager.
    /// </summary>
    public UIType uiType;

    /// <summary>
    /// A reference to the game's loading panel.
    /// </summary>
    public LoadingPanel loadingPanel;

    /// <summary>
    /// A reference to the game's dialog grid.
    /// </summary>
    public DialogGrid dialogGrid;

    /// <summary>
    /// A reference to the game's dialog container.
    /// </summary>
    public DialogContainer dialogContainer;

    /// <summary>
    /// A reference to the candidate tap panel object.
    /// </summary>
    public GameObject candidateTapPanel;

    /// <summary>
    /// A list of objects to be toggled in finish mode.
    /// </summary>
    public List<GameObject> enableOnFinish = new List<GameObject>();

    /// <summary>
    /// A reference to the UIManager instance.
    /// </summary>
    public static UIManager instance { get; private set; }

    /// <summary>
    /// Indicates whether the UIManager is initialized or not.
    /// </summary>
    public bool initialized { get; private set; }

    /// <summary>
    /// Called when the script is first loaded.
    /// </summary>
	private void Awake()
    {
        // Set when this copy is being destroyed, so it never registers itself as the instance;
        // Destroy only takes effect at the end of the frame.
        bool destroyUIManager = false;

        // Destroy the appropriate UIManager based on platform, except in the Unity editor.
        if (!PlatformUtil.isEditor)
        {
            // Web builds keep only the Desktop UI and Android or iPhone builds keep only the
            // Mobile UI; in the editor every UIManager survives.
            if (PlatformUtil.isWeb && uiType != UIType.Desktop)
            {
                Destroy(gameObject);
                destroyUIManager = true;
            }
            else if ((PlatformUtil.isAndroid || PlatformUtil.isIPhone) && uiType != UIType.Mobile)
            {
                Destroy(gameObject);
                destroyUIManager = true;
            }
        }

        // Set the UIManager instance if needed.
        if (!destroyUIManager)
        {
            // The first surviving manager wins; a later one logs a warning but stays alive and
            // unregistered.
            if (instance == null)
            {
                instance = this;
            }
            else
            {
                Debug.LogWarning("Multiple UIManagers detected.");
            }
        }
    }

    private void Start()
    {
        // Assumes a Canvas on the same object; without one this throws.
        Canvas canvas = gameObject.GetComponent<Canvas>();
        canvas.worldCamera = UIUtil.GetMainCamera();
    }

    /// <summary>
    /// Starts pre-initializing the UIManager.
    /// </summary>
    /// <returns>An object that can be used to control the IEnumerator.</returns>
    public IEnumerator PreInitialize(bool useDefaultBackground = true)
    {
        // Show the loading panel.
        ShowLoadingPanel(useDefaultBackground);

        // Hide pre-initialize toggle objects.
        yield return StartCoroutine(ToggleEnableOnFinishGameObjects(false));

        // Reset references.
        if (dialogGrid)
        {
            // Clears the grid and container so the next Initialize can populate them again from
            // scratch.
            dialogGrid.UnPopulate();
        }
        if (dialogContainer)
        {
            dialogContainer.UnPopulate();
        }
        // Passes null to clear the dialog stack completely before the UI is rebuilt.
        DialogManager.instance.ClearDialogStack(null);

        yield return null;
    }

    /// <summary>
    /// Starts initializing the UIManager.
    /// </summary>
    /// <returns>An object that can be used to control the IEnumerator.</returns>
    public IEnumerator Initialize()
    {
        // Check whether this is already initialized.
        if (!initialized)
        {
            // Show initialize toggle objects.
            yield return StartCoroutine(ToggleEnableOnFinishGameObjects(true));

            // Initialize grid objects.
            if (dialogGrid)
            {
                // Population finishes before the loading panel is hidden, so dialogs never show
                // half built.
                yield return StartCoroutine(dialogGrid.Populate());
            }
            else
            {
                Debug.LogError("dialogGrid is null");
            }

            // Initialize container objects.
            if (dialogContainer)
            {
                // A missing container is skipped without an error, unlike a missing grid.
                yield return StartCoroutine(dialogContainer.Populate());
            }

            // Hide loading panel.
            instance.HideLoadingPanel();

            // Set initialized flag.
            initialized = true;
        }
        else
        {
            Debug.LogWarning(GetType().Name + " is already initialized.");
        }
    }

    /// <summary>
    /// Starts pre-resetting the UIManager.
    /// </summary>
    /// <returns></returns>
    public IEnumerator PreReset()
    {
        // Cleared first so the following Initialize runs in full instead of only logging a
        // warning.
        initialized = false;

        // A reset shows the default loading background.
        yield return StartCoroutine(PreInitialize(true));
    }

    /// <summary>
    /// Starts resetting the UIManager.
    /// </summary>
    /// <returns></returns>
    public IEnumerator Reset()
    {
        yield return StartCoroutine(Initialize());
    }

    /// <summary>
    /// Pre-switch game mode to the specified value.
    /// </summary>
    public IEnumerator PreSwitchMode()
    {
        // Unlike a reset, a mode switch shows the non-default loading background.
        initialized = false;

        yield return StartCoroutine(PreInitialize(false));
    }

    /// <summary>
    /// Switch game mode to the specified value.
    /// </summary>
    public IEnumerator SwitchMode()
    {
        yield return StartCoroutine(Initialize());
    }

    /// <summary>
    /// Toggle game objects in finish mode.
    /// </summary>
    private IEnumerator ToggleEnableOnFinishGameObjects(bool enable)
    {
        if (enableOnFinish != null)
        {
            // Objects are toggled in list order, so list order is activation order.
            foreach (GameObject go in enableOnFinish)
            {
                if (go != null)
                {
                    go.SetActive(enable);
                    // Hiding happens in one frame; showing spends one frame per object.
                    if (enable)
                    {
                        // Delay 1 frame to give a chance for the go to be initialized before the next one.
                        yield return null;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows the loading panel.
    /// </summary>
    private void ShowLoadingPanel(bool useDefaultBackground)
    {
        if (loadingPanel)
        {
            loadingPanel.gameObject.SetActive(true);
            loadingPanel.SetBackground(useDefaultBackground);
        }
        else
        {
            Debug.LogError("loadingPanel is null", gameObject);
        }
    }

    /// <summary>
    /// Hides the loading panel.
    /// </summary>
    private void HideLoadingPanel()
    {
        if (loadingPanel)
        {
            loadingPanel.gameObject.SetActive(false);
        }
        else
        {
            Debug.LogError("loadingPanel is null", gameObject);
        }
    }

    /// <summary>
    /// Shows the start menu.
    /// </summary>
    public void ShowStartMenu()
    {
        if (loadingPanel)
        {
            loadingPanel.gameObject.SetActive(true);
            loadingPanel.ToggleStartButtonContainer(true);
            // Only marks the game as waiting while a loading panel exists; without one the start
            // menu never shows.
            GameManager.instance.waitingForStart = true;
        }
    }

    /// <summary>
    /// Hides the start menu.
    /// </summary>
    public void HideStartMenu()
    {
        if (loadingPanel)
        {
            loadingPanel.gameObject.SetActive(false);
            loadingPanel.ToggleStartButtonContainer(false);
            GameManager.instance.waitingForStart = false;
        }
    }

    /// <summary>
    /// Set the loading text.
    /// </summary>
    public void SetLoadingText(string key, Dictionary<string, string> replacements = null)
    {
        if (loadingPanel)
        {
            loadingPanel.SetLoadingText(key, replacements);
        }
    }

    /// <summary>
    /// Indicates whether the specified dialog is currently displayed in the grid.
    /// </summary>
    public bool IsDialogDisplayedInGrid(BaseDialog dialog)
    {
        // Throws if dialogGrid is null; a null dialog matches when nothing is selected.
        return dialog == dialogGrid.GetScrollRectSnap().selectedDialog;
    }
}
