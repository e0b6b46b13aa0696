/*
 * Serves the ordered list of help page names from the game_help config, with wrap-around
 * navigation between pages and localized title, hint and description text per page.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Alvedex;

public class GameHelpManager : MonoBehaviourSingleton<GameHelpManager>
{
    public bool initialized { get; private set; }

    private GameHelpConfig m_config;

    /// <summary>
    /// A failed load is only logged; initialized is still set, and the page getters then fall back
    /// to 0 or an empty string.
    /// </summary>
    public IEnumerator Initialize()
    {
        m_config = ConfigManager.instance.GetConfig<GameHelpConfig>("config", "game_help");
        if (m_config == null)
        {
            Debug.LogError("unable to load config.");
        }

        initialized = true;

        yield return null;
    }

    public int GetMaxPages()
    {
        int pages = 0;
        if (m_config != null && m_config.pages != null)
        {
            pages = m_config.pages.Count;
        }

        return pages;
    }

    /// <summary>
    /// An unknown name returns 0 even in one-based mode, where it stays distinct from the first
    /// page's 1.
    /// </summary>
    public int GetPageIndex(string pageName, bool isOneBased = false)
    {
        int pageIndex = 0;
        if (m_config != null && m_config.pages != null)
        {
            if (m_config.pages.Contains(pageName))
            {
                pageIndex = m_config.pages.IndexOf(pageName);

                if (isOneBased)
                {
                    pageIndex += 1;
                }
            }
        }

        return pageIndex;
    }

    public string GetFirstPage()
    {
        string firstPage = string.Empty;
        if (m_config != null && m_config.pages != null)
        {
            if (m_config.pages.Count > 0)
            {
                firstPage = m_config.pages[0];
            }
        }

        return firstPage;
    }

    public string GetPrevPage(string pageName)
    {
        string page = string.Empty;
        if (m_config != null && m_config.pages != null)
        {
            // Wraps to the last page: with pages a, b, c the page before a is c; an unknown name
            // counts as index 0 and so also leads to the last page.
            int prevPageIndex = GetPageIndex(pageName) - 1;
            if (prevPageIndex < 0)
            {
                prevPageIndex = GetMaxPages() - 1;
            }

            page = m_config.pages[prevPageIndex];
        }

        return page;
    }

    public string GetNextPage(string pageName)
    {
        string page = string.Empty;
        if (m_config != null && m_config.pages != null)
        {
            // Wraps from the last page to the first; an unknown name counts as index 0 and so
            // leads to the second page.
            int nextPageIndex = GetPageIndex(pageName) + 1;
            if (nextPageIndex >= GetMaxPages())
            {
                nextPageIndex = 0;
            }

            page = m_config.pages[nextPageIndex];
        }

        return page;
    }

    public string GetHelpTitle(string pageName)
    {
        Dictionary<string, string> tags = new Dictionary<string, string>();
        // The key is the page name with a fixed prefix, looked up with no tag substitutions.
        return LocalizationManager.instance.GetText("GameHelpTitle_" + pageName, tags);
    }

    public string GetHelpHint(string pageName)
    {
        Dictionary<string, string> tags = new Dictionary<string, string>();
        return LocalizationManager.instance.GetText("GameHelpHint_" + pageName, tags);
    }

    public string GetHelpDesc(string pageName)
    {
        Dictionary<string, string> tags = new Dictionary<string, string>();
        return LocalizationManager.instance.GetText("GameHelpDesc_" + pageName, tags);
    }
}
