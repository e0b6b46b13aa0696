/*
 * Base class for dialogs: it handles show, hide and close animations, forwards title and
 * close-button calls to an optional frame, and temporarily disables input. Content may sit inside
 * a BaseDialogFrame, and dialogRoot then picks the frame's object, so activation, tweens and
 * destruction act on the whole framed dialog. Show, Hide and Close either tween with LeanTween and
 * call the OnOpened, OnUnstacked, OnHidden or OnClosed hook on completion, or call the hook at
 * once when tweening is off. The Disable and Reenable pairs record which components they changed
 * so the matching call restores those.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Alvedex;

public class BaseDialog : MonoBehaviour
{
    // Variables
    // -------------------------------------------
    protected const float TWEEN_TIME = 0.30f;
    private const float WEB_SCROLL_SENSITIVITY = 1.0f;

    [SerializeField] public float maxWidth;
    [SerializeField] public float maxHeight;
    [SerializeField] public GameObject framePrefab;
    [SerializeField] public Text titleText;
    [SerializeField] public Button closeButton;

    public bool showMaxBuyButton;
    public bool showPremiumContainer;

    /// <summary>
    /// Defaults to true, so dialogs skip every tween and call their hooks directly unless this is
    /// cleared.
    /// </summary>
    public bool tweenDisabled = true;

    public bool forceClose;

    /// <summary>
    /// Set by OnUnstack and passed to DialogManager.UnstackDialog when this dialog closes.
    /// </summary>
    protected bool m_refreshDialogOnBack;
    protected BaseDialogFrame m_frame;
    /// <summary>
    /// Holds only the components this dialog switched off, so re-enabling leaves components that
    /// were already non-interactable as they were.
    /// </summary>
    private List<Selectable> m_disabledSelectableComponents;
    private List<ScrollRect> m_disabledScrollableComponents;


    // Getters/Setters
    // -------------------------------------------
    public BaseDialogFrame frame { 
        get { 
            return m_frame;
        } set {
            m_frame = value;
        }
    }

    public GameObject dialogRoot
    {
        get { 
            // Framed content is parented under the frame, so hiding, tweening or destroying the
            // frame object covers frame and content together.
            return m_frame != null ? m_frame.gameObject : gameObject;
        }
    }
    
    public bool areSelectableComponentsDisabled { get; private set; }
    
    public bool areScrollableComponentsDisabled { get; private set; }

    // Functions
    // -------------------------------------------
    virtual protected void Awake()
    {

    }

    // Use this for initialization
    virtual protected void Start()
    {
        //Reduce scroll speed on PC due to Unity's bad ScrollRect implementation.
        if(UIManager.instance.uiType == UIType.Desktop)
        {
            // Applied once at Start, so only ScrollRects already under dialogRoot at that point
            // get the desktop sensitivity of 1.0.
            SetScrollSensitivity(WEB_SCROLL_SENSITIVITY);
        }
    }

    public string GetDefaultTitleText()
    {
        // GetType().ToString() gives the full type name, e.g. AlertDialog yields the key
        // DialogTitle_AlertDialog; a key with no text gives an empty title.
        string titleKey = "DialogTitle_" + this.GetType().ToString();

        if (MonoBehaviourSingleton<LocalizationManager>.instance.HasText(titleKey))
        {
            return MonoBehaviourSingleton<LocalizationManager>.instance.GetText(titleKey);
        }

        return string.Empty;
    }

    // Events
    virtual public void OnCloseButtonClick()
    {
        MonoBehaviourSingleton<LogManager>.instance.AddBreadcrumb(this.GetType().Name + ":OnCloseButtonClick");
        this.Close();
    }
    
    virtual public void OnUnstack(bool refreshDialog = false)
    {
        // Only ever raises the flag, so a later call with false keeps an earlier true.
        if(refreshDialog) m_refreshDialogOnBack = true;
    }

    // Show (called when dialog is opened or unstacked)
    virtual public void Show(bool isUnstacking = false)
    {
        MonoBehaviourSingleton<LogManager>.instance.AddBreadcrumb(this.GetType().Name + ":Show:" + isUnstacking.ToString());
        this.SetActive(true);
        // Tweens only when the device is not low-end and tweenDisabled is false; otherwise the
        // matching hook runs immediately.
        if (!QualitySettingsHelper.IsLowEndDevice() && !tweenDisabled) {
            RectTransform rectTransform = this.dialogRoot.GetComponent<RectTransform>();
            if (rectTransform)
            {
                if (isUnstacking) {
                    // Returning from the stack slides the root back to the origin, undoing the
                    // offscreen move that Hide makes.
                    LeanTween.move(rectTransform, Vector3.zero, TWEEN_TIME)
                        .setOnComplete(this.OnUnstacked).setEase(LeanTweenType.easeOutExpo).setUseEstimatedTime(true);
                } else {
                    // Scale and open
                    rectTransform.localScale = Vector3.one / 2;
                    // Opening starts at half size and grows to full; the alpha fade below runs
                    // alongside and only shows if dialogRoot has a CanvasGroup.
                    LeanTween.scale(rectTransform, Vector3.one, TWEEN_TIME)
                        .setOnComplete(this.OnOpened).setEase(LeanTweenType.easeOutExpo).setUseEstimatedTime(true);
                }

                LeanTween.value(this.dialogRoot, this.UpdateCanvasGroupAlpha, 0f, 1f, TWEEN_TIME).setEase(LeanTweenType.easeOutExpo).setUseEstimatedTime(true);
            }
        } else if (isUnstacking) {
            this.OnUnstacked();
        } else {
            this.OnOpened();
        }
    }
    
    virtual protected void OnUnstacked()
    {
        // Override this
    }

    virtual protected void OnOpened()
    {
        // Override this
    }
    
    // Hide (called when not visible but shown)
    virtual public void Hide()
    {
        // Slides the root to x = -900 while fading it out, and deactivates it through OnHidden
        // when the move completes.
        if (!QualitySettingsHelper.IsLowEndDevice() && !tweenDisabled) {
            RectTransform rectTransform = this.dialogRoot.GetComponent<RectTransform>();
            if (rectTransform)
            {
                // Slide off screen
                LeanTween.move(rectTransform, new Vector3(-900f, 0, 0), TWEEN_TIME)
                    .setOnComplete(this.OnHidden).setEase(LeanTweenType.easeOutExpo).setUseEstimatedTime(true);
                
                LeanTween.value(this.dialogRoot, this.UpdateCanvasGroupAlpha, 1f, 0f, TWEEN_TIME).setUseEstimatedTime(true);
            }
        } else {
            this.OnHidden();
        }
    }
    
    virtual protected void OnHidden()
    {
        // Deactivate
        this.SetActive(false);
    }
    
    virtual public void OnImpression()
    {
        // Override this
    }

    // Close
    virtual public void Close()
    {
        // DialogManager is told before any close animation starts, so its stack changes while the
        // dialog is still visibly shrinking.
        MonoBehaviourSingleton<DialogManager>.instance.UnstackDialog(m_refreshDialogOnBack);
        MonoBehaviourSingleton<DialogManager>.instance.OnDialogClose(this);
        
        // Unlike Show and Hide, closing ignores the low-end check and animates whenever
        // tweenDisabled is false.
        if (!tweenDisabled) {
            RectTransform rectTransform = this.dialogRoot.GetComponent<RectTransform>();
            if (rectTransform)
            {
                // Scale and close
                LeanTween.scale(rectTransform, Vector3.one / 2, TWEEN_TIME)
                    .setEase(LeanTweenType.easeOutExpo).setOnComplete(this.OnClosed).setUseEstimatedTime(true);
                // Moving the root to first sibling draws it behind its siblings during the closing
                // animation.
                rectTransform.SetAsFirstSibling();
                
                LeanTween.value(this.dialogRoot, this.UpdateCanvasGroupAlpha, 1f, 0f, TWEEN_TIME).setUseEstimatedTime(true);
            }
        } else {
            this.OnClosed();
        }
    }

    virtual protected void OnClosed()
    {
        // Close and destroy
        if (this.dialogRoot)
        {
            // Destroying the framed root also removes this content, since the content is its
            // child.
            GameObject.Destroy(this.dialogRoot);
        }
    }

    // Helper to show and hide the frame
    public void SetActive(bool value)
    {
        // Accessing destroyed objects can raise MissingReferenceException; it is swallowed, so
        // toggling a partly torn-down dialog does nothing instead of failing.
        try {
            if(frame != null && frame.gameObject != null)
            {
                frame.gameObject.SetActive(value);
            }

            if(gameObject != null)
            {
                gameObject.SetActive(value);
            }
        } catch (MissingReferenceException) { }
    }

    public void SetTitleText(string title)
    {
        // This setter and the two below prefer the frame's control and fall back to this dialog's
        // own reference; with neither set, the call does nothing.
        if (m_frame)
        {
            m_frame.SetTitleText(title);
        }
        else if (titleText)
        {
            titleText.text = title;
        }
    }

    public void SetCloseButtonActive(bool active)
    {
        if (m_frame)
        {
            m_frame.SetCloseButtonActive(active);
        }
        else if (closeButton)
        {
            closeButton.gameObject.SetActive(active);
        }
    }

    public void SetCloseButtonInteractable(bool interactable)
    {
        if (m_frame)
        {
            m_frame.SetCloseButtonInteractable(interactable);
        }
        else if (closeButton)
        {
            closeButton.interactable = interactable;
        }
    }

    public void SetSpinnerActive(bool value)
    {
        // Only frames have a spinner, so this does nothing for frameless dialogs.
        if (m_frame)
        {
            m_frame.SetSpinnerActive(value);
        }
    }

    public void DisableAllSelectableComponents(bool disableCloseButton = true, bool showSpinner = true)
    {
        // A second call while already disabled only logs a warning and changes nothing.
        if (!this.areSelectableComponentsDisabled)
        {
            if (this.m_disabledSelectableComponents == null)
            {
                this.m_disabledSelectableComponents = new List<Selectable>();
            }
            
            Selectable[] selectableComponents = this.dialogRoot.GetComponentsInChildren<Selectable>();
            foreach (Selectable selectable in selectableComponents)
            {
                bool isCloseButton = false;
                if (!disableCloseButton)
                {
                    // With disableCloseButton false, both this dialog's close button and the
                    // frame's are skipped, so the user can still close.
                    if (selectable == this.closeButton || (m_frame && selectable == m_frame.closeButton))
                    {
                        isCloseButton = true;
                    }
                }
                if (disableCloseButton || !isCloseButton)
                {
                    // Only currently interactable components are disabled and recorded: with three
                    // buttons of which one is already off, two are recorded and later re-enabled.
                    if (selectable.interactable)
                    {
                        selectable.interactable = false;
                        this.m_disabledSelectableComponents.Add(selectable);
                    }
                }
            }

            if (showSpinner)
            {
                SetSpinnerActive(true);
            }

            this.areSelectableComponentsDisabled = true;
        }
        else
        {
            Debug.LogWarning("Selectable components are already disabled.", this.gameObject);
        }
    }
    
    public void ReenableSelectableComponents()
    {
        if (this.areSelectableComponentsDisabled && this.m_disabledSelectableComponents != null)
        {
            foreach (Selectable selectable in this.m_disabledSelectableComponents)
            {
                // Entries destroyed since disabling compare equal to null and are skipped.
                if (selectable != null)
                {
                    selectable.interactable = true;
                }
            }

            this.m_disabledSelectableComponents.Clear();

            // The spinner is hidden even when the disabling call did not show it.
            SetSpinnerActive(false);
            
            this.areSelectableComponentsDisabled = false;
        }
        else
        {
            Debug.LogWarning("Selectable components were not disabled.", this.gameObject);
        }
    }
    
    public void DisableScrollableComponents()
    {
        if (!this.areScrollableComponentsDisabled)
        {
            if (this.m_disabledScrollableComponents == null)
            {
                this.m_disabledScrollableComponents = new List<ScrollRect>();
            }
            
            // Every ScrollRect found is recorded whatever its earlier vertical setting, so
            // re-enabling turns vertical scrolling on for each one.
            ScrollRect[] scrollableComponents = this.dialogRoot.GetComponentsInChildren<ScrollRect>();
            foreach (ScrollRect scrollable in scrollableComponents)
            {
                // Only vertical scrolling is turned off; the horizontal setting is left as it was.
                scrollable.vertical = false;
                this.m_disabledScrollableComponents.Add(scrollable);
            }
            
            this.areScrollableComponentsDisabled = true;
        }
        else
        {
            Debug.LogWarning("Scrollable components are already disabled.", this.gameObject);
        }
    }
    
    public void ReenableScrollableComponents()
    {
        if (this.areScrollableComponentsDisabled && this.m_disabledScrollableComponents != null)
        {
            foreach (ScrollRect scrollable in this.m_disabledScrollableComponents)
            {
                scrollable.vertical = true;
            }
            
            this.m_disabledScrollableComponents.Clear();
            
            this.areScrollableComponentsDisabled = false;
        }
        else
        {
            Debug.LogWarning("Scrollable components were not disabled.", this.gameObject);
        }
    }
    
    private void SetScrollSensitivity(float sensitivityValue)
    {
        ScrollRect[] scrollableComponents = dialogRoot.GetComponentsInChildren<ScrollRect>();
        foreach (ScrollRect scrollable in scrollableComponents)
        {
            scrollable.scrollSensitivity = sensitivityValue;
        }
    }

    private void UpdateCanvasGroupAlpha(float tweenValue)
    {
        // The fade tweens call this with each tweened value; without a CanvasGroup on dialogRoot
        // the fades have no visible effect.
        CanvasGroup canvasGroup = this.dialogRoot.GetComponent<CanvasGroup>();
        if (canvasGroup)
        {
            canvasGroup.alpha = tweenValue;
        }
    }
}
