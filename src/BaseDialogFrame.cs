/*
 * Frame that wraps a dialog's content and provides the title label, close button and busy spinner
 * that BaseDialog forwards to. Populate clears the content panel, links the content back to this
 * frame through its frame property, and parents the content under the panel. Close clicks are
 * passed on to the content's OnCloseButtonClick. Awake hides the spinner at start.
 */
using UnityEngine;
using UnityEngine.UI;
using Alvedex;

public class BaseDialogFrame : MonoBehaviour
{
    // Variables
    // -------------------------------------------
    [SerializeField] public Text titleText;
    [SerializeField] public Button closeButton;
    [SerializeField] public GameObject contentPanel;
    [SerializeField] public GameObject spinner;

    // Getters/Setters
    // -------------------------------------------
    public BaseDialog contents { get; protected set; }

    // Functions
    // -------------------------------------------

    protected virtual void Awake()
    {
        this.SetSpinnerActive(false);
    }

    // Events
    virtual public void OnCloseButtonClick()
    {
        // Forward to contents
        if (contents)
        {
            contents.OnCloseButtonClick();
        }
    }

    public void SetTitleText(string title)
    {
        if (titleText)
        {
            // Titles are shown in upper case, so a null title throws here.
            titleText.text = title.ToUpper();
        }
        else
        {
            Debug.LogWarning("Title Text reference is null.");
        }
    }

    public void SetCloseButtonActive(bool active)
    {
        if (closeButton)
        {
            closeButton.gameObject.SetActive(active);
        }
    }

    public void SetCloseButtonInteractable(bool interactable)
    {
        if (closeButton)
        {
            closeButton.interactable = interactable;
        }
    }

    public void SetSpinnerActive(bool value)
    {
        if (spinner)
        {
            this.spinner.SetActive(value);
        }
    }

    // Populate the dialog with content
    public void Populate(BaseDialog inContents)
    {
        // contents is set even when contentPanel is missing, so close clicks still reach the
        // content.
        contents = inContents;

        // Populate with new contents
        if (contentPanel)
        {
            // Destroy previous content
            GameObjectUtil.DestroyChildren(contentPanel);

            if(contents)
            {
                // The back-link lets the dialog's setters and dialogRoot use this frame.
                contents.frame = this;

                // Only add content if provided
                UIUtil.AttachChild(contentPanel.gameObject, contents.gameObject, false);
            }

            // Put frame at bottom of hierarchy
            RectTransform rect = this.GetComponent<RectTransform>();
            // First sibling places the frame behind the other children of the same parent.
            rect.SetAsFirstSibling();
        }
        else
        {
            Debug.LogWarning("Contents Panel reference is null.");
        }
    }
}
