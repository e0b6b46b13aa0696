using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows dialogs.
/// </summary>
public class DialogManager : MonoBehaviourSingleton<DialogManager>
{
    private const string SCREEN_MOBILE = "Mobile";
    private const string SCREEN_WEB = "Web";

    [SerializeField]
    private GameObject m_dialogPanel;

    [SerializeField]
    private GameObject m_dialogContainer;

    /// <summary>
    /// The visible dialog. Dialogs under it wait in m_dialogStack, with the most recent at the end.
    /// </summary>
    private BaseDialog m_currentDialog;
    private List<BaseDialog> m_dialogStack = new List<BaseDialog>();

    void Awake()
    {
        // Check dialog panel.
        if (m_dialogPanel == null)
        {
            Debug.LogError("Dialog panel is null. DIALOGS WILL NOT WORK!", gameObject);
        }
        else
        {
            SetDialogPanelActive(false);
        }

        // Check dialog container.
        if (m_dialogContainer == null)
        {
            Debug.LogError("Dialog container is null. DIALOGS WILL NOT WORK!", gameObject);
        }
        else
        {
            // Called only when the container exists, because ClearDialogStack destroys the
            // container's children.
            ClearDialogStack();
        }
    }

    /// <summary>
    /// Gets if has any active dialog.
    /// </summary>
    /// <returns>True if has active dialog.</returns>
    public bool HasActiveDialog()
    {
        return m_currentDialog != null;
    }

    /// <summary>
    /// Gets if a dialog is shown or waits in the stack.
    /// </summary>
    public static bool HasOpenDialogs()
    {
        DialogManager manager = instance;
        return manager.m_currentDialog != null || manager.m_dialogStack.Count > 0;
    }

    /// <summary>
    /// Gets if the visible dialog is a T.
    /// </summary>
    public static bool IsShowingDialog<T>() where T : BaseDialog
    {
        BaseDialog currentDialog = instance.m_currentDialog;
        return currentDialog != null && currentDialog is T;
    }

    /// <summary>
    /// Closes all dialogs in the stack.
    /// </summary>
    public void CloseAllActiveDialogs()
    {
        // The loop ends only once closing leaves m_currentDialog null or destroyed. Each close may
        // unstack the next dialog, so the whole stack is closed in turn.
        while (m_currentDialog)
        {
            m_currentDialog.OnCloseButtonClick();
        }
    }

    /// <summary>
    /// Closes the currently active dialog.
    /// </summary>
    public void CloseActiveDialog()
    {
        if (m_currentDialog)
        {
            m_currentDialog.OnCloseButtonClick();
        }
    }

    /// <summary>
    /// Closes the dialog when background tapped, if possible.
    /// </summary>
    public void OnTapAnywhereToClose()
    {
        // Close stack.
        if (m_currentDialog && !m_currentDialog.forceClose)
        {
            CloseActiveDialog();
        }
    }

    /// <summary>
    /// Closes the supplied dialog.
    /// </summary>
    /// <param name="dialog">Dialog that is closing.</param>
    public void OnDialogClose(BaseDialog dialog)
    {
        // Closing a dialog that is not the current one leaves the panel and the current dialog
        // untouched.
        if (m_currentDialog == dialog)
        {
            // Clear current panel.
            m_currentDialog = null;

            // Hide dialog panel.
            SetDialogPanelActive(false);
        }
    }

    private string GetScreenType()
    {
        if (UIManager.instance.uiType == UIType.Desktop)
        {
            return SCREEN_WEB;
        }
        return SCREEN_MOBILE;
    }

    private GameObject GetDialog(string dialogType)
    {
        GameObject dialog = null;

        // Try to get the prefab by <dialog class name : screen type>.
        string prefabName = dialogType + "@" + GetScreenType();
        dialog = MonoBehaviourSingleton<PrefabManager>.instance.GetPrefab(prefabName, true);

        // Fallback: try to get the prefab by <dialog class name> without screen type.
        if (dialog == null)
        {
            dialog = MonoBehaviourSingleton<PrefabManager>.instance.GetPrefab(dialogType);
        }

        return dialog;
    }

    /// <summary>
    /// Displays the dialog. The default dialog is specified for each dialog subclass through the windowType parameter.
    /// </summary>
    /// <typeparam name="T">The dialog type.</typeparam>
    /// <returns>The created dialog. Returns null if failed to create.</returns>
    public T DisplayDialog<T>() where T : BaseDialog
    {
        return (T)DisplayDialog(typeof(T));
    }
    
    /// <summary>
    /// Displays the dialog.
    /// </summary>
    /// <param name="windowType">Window type.</param>
    /// <returns>The created dialog. Returns null if failed to create.</returns>
    public BaseDialog DisplayDialog(Type windowType)
    {
        BaseDialog dialog = null;
        if (m_dialogContainer != null)
        {
            // Show dialog panel.
            SetDialogPanelActive(true);

            // Get a dialog by dialog class name.
            string dialogType = windowType.ToString();
            GameObject dialogPrefab = GetDialog(dialogType);
            if (dialogPrefab != null)
            {
                // Instantiate prefab into the dialog container.
                GameObject dialogObj = m_dialogContainer.AddChild(dialogPrefab, false);
                dialogObj.StripCloneFromGameObjectName();

                // Play menu open sound.
                MonoBehaviourSingleton<AudioManager>.instance.Play("menu_open", false);

                // Check if has a component.
                if (dialogObj != null)
                {
                    // Trigger prefab.
                    dialog = (BaseDialog)dialogObj.GetComponent(windowType);
                    if (dialog)
                    {
                        // Store as current dialog.
                        m_currentDialog = dialog;

                        // If there's a frame, Populate the dialog into the frame.
                        if (dialog.framePrefab) 
                        {
                            GameObject frameObj = m_dialogContainer.AddChild(dialog.framePrefab);

                            if (frameObj != null)
                            {
                                BaseDialogFrame dialogFrame = frameObj.GetComponent<BaseDialogFrame>(true);
                                if (dialogFrame)
                                {
                                    dialogFrame.Populate(m_currentDialog);
                                }
                                else
                                {
                                    Debug.LogWarning("Dialog frame resource was loaded but does not have a component of sub-class BaseDialogFrame.");
                                }
                            }
                        }

                        // Max width?
                        if (!Mathf.Approximately(dialog.maxWidth, 0.0f))
                        {
                            // Max width < parent?
                            RectTransform parentRt = m_dialogContainer.GetComponent<RectTransform>();
                            if (parentRt != null)
                            {
                                if (parentRt.rect.width > dialog.maxWidth)
                                {
                                    // Use layout element to cap max width.
                                    LayoutElement layoutElement = dialog.dialogRoot.GetOrCreateComponent<LayoutElement>();
                                    layoutElement.preferredWidth = dialog.maxWidth;

                                    // Add content size fitter.
                                    ContentSizeFitter sizeFitter = dialog.dialogRoot.GetOrCreateComponent<ContentSizeFitter>();
                                    sizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
                                }
                            }
                        }

                        // Max height?
                        if (!Mathf.Approximately(dialog.maxHeight, 0.0f))
                        {
                            // Max height < parent?
                            RectTransform parentRt = m_dialogContainer.GetComponent<RectTransform>();
                            if (parentRt != null)
                            {
                                if (parentRt.rect.height > dialog.maxHeight)
                                {
                                    // Use layout element to cap max height.
                                    LayoutElement layoutElement = dialog.dialogRoot.GetOrCreateComponent<LayoutElement>();
                                    layoutElement.preferredHeight = dialog.maxHeight;

                                    // Add content size fitter.
                                    ContentSizeFitter sizeFitter = dialog.dialogRoot.GetOrCreateComponent<ContentSizeFitter>();
                                    sizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
                                }
                            }
                        }

                        // Finally, show the dialog.
                        dialog.Show();

                        // Set title to population content.
                        dialog.SetTitleText(dialog.GetDefaultTitleText());
                    }
                    else
                    {
                        Debug.LogWarning("Dialog resource was loaded but does not have a " + windowType.ToString() + " component.");
                    }
                }
            }
            else
            {
                Debug.LogWarning("Unable to load dialog resource: " + dialogType);
            }
        }
        else
        {
            Debug.LogWarning("Dialog container is null.");
        }

        return dialog;
    }

    /// <summary>
    /// Stacks the dialog on top of another.
    /// </summary>
    /// <param name="hideCurrentDialog">If true, hide the dialog under this dialog. This is to prevent wonkiness (pun intended) when using ratings dialog. </param>
    /// <typeparam name="T">The dialog type.</typeparam>
    /// <returns>The dialog.</returns>
    public T StackDialog<T>(bool hideCurrentDialog = true) where T : BaseDialog
    {
        return (T)StackDialog(typeof(T), hideCurrentDialog);
    }
    
    /// <summary>
    /// Stacks the dialog on top of another.
    /// </summary>
    /// <param name="windowType">Window type.</param>
    /// <returns>The dialog.</returns>
    /// <param name="hideCurrentDialog">If true, hide the dialog under this dialog. This is to prevent wonkiness (pun intended) when using ratings dialog. </param>
    public BaseDialog StackDialog(Type windowType, bool hideCurrentDialog = true)
    {
        BaseDialog dialog = null;

        // Has current dialog?
        if (m_currentDialog != null)
        {
            // Add to stack.
            m_dialogStack.Add(m_currentDialog);

            // Hide it.
            if (hideCurrentDialog)
            {
                // With hideCurrentDialog false, the lower dialog stays visible under the new one.
                m_currentDialog.Hide();
            }

            // Clear current.
            m_currentDialog = null;
        }

        // Display dialog.
        dialog = DisplayDialog(windowType);

        return dialog;
    }

    /// <summary>
    /// Unstacks the current dialog.
    /// </summary>
    /// <param name="refreshDialog">If true, refresh.</param>
    public void UnstackDialog(bool refreshDialog = false)
    {
        // Get last dialog in stack.
        int lastIndex = m_dialogStack != null && m_dialogStack.Count > 0 ? m_dialogStack.Count - 1 : -1;
        if (lastIndex >= 0)
        {
            // Reveal underlying dialog.
            BaseDialog dialog = m_dialogStack[lastIndex];
            // Last in, first out. The panel is reactivated because closing the top dialog hid it
            // through OnDialogClose.
            m_currentDialog = dialog;
            m_dialogStack.RemoveAt(lastIndex);
            dialog.Show(true);
            SetDialogPanelActive(true);
            dialog.OnUnstack(refreshDialog);
        }
    }

    /// <summary>
    /// Clears the dialog stack.
    /// </summary>
    /// <param name="exception"> Exception dialog that shouldn't be destroyed.</param>
    public void ClearDialogStack(BaseDialog exception = null)
    {
        // Clear current.
        m_currentDialog = null;

        // Clear stack.
        if (m_dialogStack != null)
        {
            foreach (BaseDialog currDialog in m_dialogStack)
            {
                // The exception dialog is kept alive, though it is still removed from the stack
                // list below.
                if (currDialog != exception)
                {
                    try
                    {
                        if (currDialog != null && currDialog.dialogRoot)
                        {
                            Destroy(currDialog.gameObject);
                        }
                    }
                    catch (MissingReferenceException)
                    {
                    }
                }
            }

            // Now clear.
            m_dialogStack.Clear();
        }

        // Destroy objects, all but the exception dialog.
        foreach (Transform child in m_dialogContainer.transform)
        {
            if (exception == null || child.gameObject != exception.dialogRoot)
            {
                Destroy(child.gameObject);
            }
        }
    }

    // UI function.
    public void OnDialogPanelClick()
    {
        OnTapAnywhereToClose();
    }

    private void SetDialogPanelActive(bool value)
    {
        if (m_dialogPanel)
        {
            m_dialogPanel.SetActive(value);
        }
    }
}
