/*
 * Fills a layout with one news grid item per article string in the news config, then marks the
 * news as seen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameNewsDialog : BaseDialog
{
    // Serialized Fields

    [SerializeField]
    private GameObject newsGridItemPrefab;
    [SerializeField]
    private LayoutGroup newsGridLayout;

    // Implementation

    public void Populate()
    {
        List<string> articles = null;
        if (MonoBehaviourSingleton<GameNewsManager>.instance.config != null)
        {
            articles = MonoBehaviourSingleton<GameNewsManager>.instance.config.articles;
        }

        // If the articles, layout or prefab is missing, no items are built, but the news is still
        // marked as seen below.
        if (articles != null && newsGridLayout != null && newsGridItemPrefab != null)
        {
            // Walks the list backwards, so articles [a, b, c] are added as c, b, a. Existing
            // children are not removed first.
            for (int i = articles.Count - 1; i >= 0; --i)
            {
                GameObject gridItemObj = Alvedex.UIUtil.AddChild(newsGridLayout.gameObject, newsGridItemPrefab);
                GameNewsGridItem gridItem = gridItemObj.GetComponent<GameNewsGridItem>();
                if (gridItem != null)
                {
                    gridItem.Populate(articles[i]);
                }
            }
        }

        // Mark News as seen
        MonoBehaviourSingleton<GameNewsManager>.instance.MarkNewsAsSeen();
    }
}
