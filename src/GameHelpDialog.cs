/*
 * Pages through help content held by GameHelpManager. It shows the title, image, hint and
 * description for the current page key, plus a page counter. Populate picks the starting page and
 * navigation replaces the key, and each time Refresh redraws everything.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameHelpDialog : BaseDialog
{
    public Image helpImage;
    public Text hintLabel;
    public Text descLabel;
    public Scrollbar descScrollBar;
    public GameObject pagePanel;
    public Text pageLabel;

    private string m_page;
    private bool m_isFTUE;

    #region Populate

    public void Populate(string page, bool isFTUE = false)
    {
        if (string.IsNullOrEmpty(page))
        {
            // A null or empty key starts at the manager's first page.
            page = MonoBehaviourSingleton<GameHelpManager>.instance.GetFirstPage();
        }

        m_page = page;
        m_isFTUE = isFTUE;

        Refresh();
    }

    private void Refresh()
    {
        SetTitleText(MonoBehaviourSingleton<GameHelpManager>.instance.GetHelpTitle(m_page));

        if (helpImage != null)
        {
            helpImage.sprite = MonoBehaviourSingleton<SpriteManager>.instance.GetGameHelpSprite(m_page);
        }

        if (hintLabel != null)
        {
            hintLabel.text = MonoBehaviourSingleton<GameHelpManager>.instance.GetHelpHint(m_page);
        }

        if (descLabel != null)
        {
            descLabel.text = MonoBehaviourSingleton<GameHelpManager>.instance.GetHelpDesc(m_page);
        }

        if (descScrollBar != null)
        {
            // Resets the description scroll position so a new page does not keep the previous
            // page's offset.
            descScrollBar.value = 1;
        }

        if (pagePanel != null)
        {
            // In FTUE mode, the page navigation panel is hidden.
            pagePanel.SetActive(!m_isFTUE);
        }

        if (pageLabel != null)
        {
            int index = MonoBehaviourSingleton<GameHelpManager>.instance.GetPageIndex(m_page, true);
            int max = MonoBehaviourSingleton<GameHelpManager>.instance.GetMaxPages();
            // For example, index 2 with 5 pages reads "2 / 5".
            pageLabel.text = index + " / " + max;
        }
    }

    #endregion

    #region Events

    public void OnPrevPage()
    {
        m_page = MonoBehaviourSingleton<GameHelpManager>.instance.GetPrevPage(m_page);

        Refresh();
    }

    public void OnNextPage()
    {
        m_page = MonoBehaviourSingleton<GameHelpManager>.instance.GetNextPage(m_page);

        Refresh();
    }

    #endregion
}
