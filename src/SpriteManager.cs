/*
 * Resolves UI sprites by name from three sources: sprites assigned in the inspector, assets loaded
 * through AssetBundleManager, and a fallback missingSprite. A CSV of key/name pairs adds a layer
 * of indirection. Many icon getters turn a prefixed key into a sprite name with GetSpriteName
 * before calling GetSprite, while others build the sprite name directly. Initialize must run first
 * to index the sprites and load the CSV. Bundle lookups are cached per name, and that cache is
 * cleared whenever AssetBundleManager reports updated assets.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Alvedex;

public class SpriteManager : MonoBehaviourSingleton<SpriteManager>
{
    public bool initialized { get; private set; }

    [SerializeField] private TextAsset m_spritesCSV;
    [SerializeField] public Sprite missingSprite;
    [SerializeField] private List<Sprite> m_sprites = new List<Sprite>();

    /// <summary>
    /// Name-to-sprite map used by GetSprite; it is filled from m_sprites, then overwritten or
    /// extended by sprites loaded from bundles.
    /// </summary>
    private Dictionary<string, Sprite> m_spritesByName = new Dictionary<string, Sprite>();
    private Dictionary<string, string> m_spriteNamesByKey = new Dictionary<string, string>();
    /// <summary>
    /// Names already checked against the bundles since the last asset update, including names whose
    /// load found nothing, so each name reaches AssetBundleManager at most once per update.
    /// </summary>
    private List<string> m_updatedSprites = new List<string>();

    public IEnumerator Initialize()
    {
        if (!initialized)
        {
            // Null entries are skipped, and for duplicate names the first sprite in the list wins
            // while later ones only log a warning.
            foreach (Sprite currSprite in m_sprites)
            {
                if (currSprite != null)
                {
                    if (!m_spritesByName.ContainsKey(currSprite.name))
                    {
                        m_spritesByName[currSprite.name] = currSprite;
                    }
                    else
                    {
                        Debug.LogWarning("Duplicate sprite " + currSprite.name, gameObject);
                    }
                }
            }

            yield return null;

            if (missingSprite == null)
            {
                Debug.LogWarning("No missing sprite is undefined.", gameObject);
            }

            if (m_spritesCSV != null)
            {
                instance.LoadCSV(m_spritesCSV);
            }
            else
            {
                Debug.LogError("sprites CSV is empty.", gameObject);
                StopAllCoroutines();
                yield return null;
            }

            AssetBundleManager.OnAssetsUpdated += OnAssetsUpdated;

            initialized = true;
            yield return null;
        }
        else
        {
            Debug.LogWarning(GetType().Name + " is already initialized.");
        }
    }

    private void OnDisable()
    {
        AssetBundleManager.OnAssetsUpdated -= OnAssetsUpdated;
    }

    private void OnAssetsUpdated()
    {
        // Clearing the cache makes CheckBundlesForSprite query the bundles again for every name,
        // so updated assets replace the sprites already mapped.
        m_updatedSprites.Clear();
    }

    /// <summary>
    /// Reads rows with ReadCSV until it returns null. If the first row does not have exactly two
    /// columns, nothing is read and the current key map is kept. Otherwise the map is cleared and
    /// rebuilt, and the first row is stored as an entry too because the loop starts from it. Rows
    /// of any other width are skipped with a warning, and for a repeated key the first value is
    /// kept.
    /// </summary>
    private void LoadCSV(TextAsset txt)
    {
        ByteReader txtReader = new ByteReader(txt);

        BetterList<string> txtRow = txtReader.ReadCSV();
        if (txtRow.size == 2)
        {
            m_spriteNamesByKey.Clear();

            while (txtRow != null)
            {
                if (txtRow.size == 2)
                {
                    string spriteKey = txtRow[0];
                    string spriteName = txtRow[1];
                    if (!m_spriteNamesByKey.ContainsKey(spriteKey))
                    {
                        m_spriteNamesByKey.Add(spriteKey, spriteName);
                    }
                    else
                    {
                        Debug.LogWarning("Duplicate key in sprites file: " + spriteKey + " - ignoring");
                    }
                }
                else
                {
                    Debug.LogWarning("reading sprite config, incorrect row size: " + txtRow.size);
                }
                
                txtRow = txtReader.ReadCSV();
            }
        }
    }

    /// <summary>
    /// Tries spriteName first, then defaultSpriteName, then falls back to missingSprite, which may
    /// itself be null. Each name is refreshed from the bundles before its lookup. Null or empty
    /// names are skipped, so GetSprite(null) goes straight to the fallback and logs a warning.
    /// Example: GetSprite("a", "b") with only "b" mapped returns b without a warning.
    /// </summary>
    public Sprite GetSprite(string spriteName, string defaultSpriteName = "")
    {
        Sprite sprite = null;
        if (!string.IsNullOrEmpty(spriteName))
        {
            CheckBundlesForSprite(spriteName);
            m_spritesByName.TryGetValue(spriteName, out sprite);
        }

        if (sprite == null && !string.IsNullOrEmpty(defaultSpriteName))
        {
            CheckBundlesForSprite(defaultSpriteName);
            m_spritesByName.TryGetValue(defaultSpriteName, out sprite);
        }

        if (sprite == null)
        {
            sprite = missingSprite;
            Debug.LogWarning("Missing sprite " + spriteName);
        }

        return sprite;
    }

    public void UpdateCSV(TextAsset txt)
    {
        LoadCSV(txt);
    }

    /// <summary>
    /// A Texture2D becomes a new sprite covering the whole texture with a centred pivot; for
    /// example, a 128x64 texture gives Rect(0, 0, 128, 64) and pivot (0.5, 0.5). A Sprite asset is
    /// used as is, and a bundle sprite replaces any inspector sprite of the same name. The name is
    /// recorded even when nothing loaded, so it is not looked up again until OnAssetsUpdated clears
    /// the list.
    /// </summary>
    public void CheckBundlesForSprite(string spriteName)
    {
        Sprite sprite = null;

        if (!m_updatedSprites.Contains(spriteName))
        {
            UnityEngine.Object asset = AssetBundleManager.Load(spriteName);
            if (asset != null)
            {
                Texture2D texture = asset as Texture2D;
                if (texture != null)
                {
                    sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                }
                else
                {
                    sprite = asset as Sprite;
                }

                if (sprite != null)
                {
                    if (m_spritesByName.ContainsKey(spriteName))
                    {
                        m_spritesByName[spriteName] = sprite;
                    }
                    else
                    {
                        m_spritesByName.Add(spriteName, sprite);
                    }
                }
            }

            m_updatedSprites.Add(spriteName);
        }
    }

    /// <summary>
    /// Returns null for an unknown key, which leads GetSprite to fall back to missingSprite.
    /// </summary>
    public string GetSpriteName(string key)
    {
        string spriteName = null;
        if (m_spriteNamesByKey != null)
        {
            m_spriteNamesByKey.TryGetValue(key, out spriteName);
        }
        return spriteName;
    }

    public Sprite GetResourceIcon(string resourceType)
    {
        string resourceKey = resourceType;
        // For the "Event" resource with an activated event, the template name replaces the type;
        // for example, template "X" gives the key "resource_icon_X".
        if (resourceType == "Event" && MonoBehaviourSingleton<UserEventManager>.instance.HasActivatedEvent())
        {
            resourceKey = MonoBehaviourSingleton<UserEventManager>.instance.GetActivatedTemplateName();
        }

        string key = "resource_icon_" + resourceKey;
        return GetSprite(GetSpriteName(key), string.Empty);
    }

    public Sprite GetAlignmentIcon()
    {
        string alignment = MonoBehaviourSingleton<CandidateManager>.instance.GetAlignment();
        // A null or empty alignment gives the sprite name "neutral_icon".
        if (string.IsNullOrEmpty(alignment))
        {
            alignment = "neutral";
        }
        // Alignment, candidate, investment, spell and endorsement icons build the sprite name
        // directly and bypass the CSV key map.
        return GetSprite(alignment + "_icon", string.Empty);
    }

    public Sprite GetCandidateIcon(string gender)
    {
        return GetSprite(gender + "_candidate_icon", string.Empty);
    }

    public Sprite GetInvestmentIcon(string investmentName)
    {
        return GetSprite(investmentName + "Icon", string.Empty);
    }

    public Sprite GetItemIcon(string itemIcon)
    {
        string key = "item_icon_" + itemIcon;
        return GetSprite(GetSpriteName(key), string.Empty);
    }

    public GameObject GetShopItemPrefab(string shopItemName)
    {
        // The CSV map yields a prefab name here rather than a sprite name; an unknown key passes
        // null to PrefabManager.
        string shopItemKey = "shop_icon_" + shopItemName;
        string shopItemPrefabName = GetSpriteName(shopItemKey);
        GameObject shopItemPrefab = MonoBehaviourSingleton<PrefabManager>.instance.GetPrefab(shopItemPrefabName, false);
        return shopItemPrefab;
    }

    public Sprite GetSpellIcon(string spellName)
    {
        return GetSprite("Spell_" + spellName + "_icon", string.Empty);
    }

    public Sprite GetUpgradeIcon(string upgradeName)
    {
        string key = "upgrade_icon_" + upgradeName;
        return GetSprite(GetSpriteName(key), string.Empty);
    }

    /// <summary>
    /// Unlike the other getters, this returns null rather than missingSprite when the CSV has no
    /// sub-icon entry for the upgrade.
    /// </summary>
    public Sprite GetUpgradeSubIcon(string upgradeName)
    {
        Sprite subIcon = null;

        string key = "upgrade_subicon_" + upgradeName;
        string descriptionSpriteName = GetSpriteName(key);
        if (!string.IsNullOrEmpty(descriptionSpriteName))
        {
            subIcon = GetSprite(descriptionSpriteName, string.Empty);
        }
        return subIcon;
    }

    public Sprite GetEndorsementIcon(string endorsementName)
    {
        return GetSprite(endorsementName + "_icon", string.Empty);
    }

    public Sprite GetEndorsementSkillIcon(string skillName)
    {
        string key = "endorsement_skill_icon_" + skillName;
        return GetSprite(GetSpriteName(key), string.Empty);
    }

    public Sprite GetTrophyIcon(string trophyName)
    {
        string key = "trophy_icon_" + trophyName;
        return GetSprite(GetSpriteName(key), string.Empty);
    }

    public Sprite GetGameHelpSprite(string pageName)
    {
        string key = "game_help_" + pageName;
        return GetSprite(GetSpriteName(key), string.Empty);
    }

    public Sprite GetEventIcon(string eventName)
    {
        string key = "event_icon_" + eventName;
        return GetSprite(GetSpriteName(key), string.Empty);
    }

    public Sprite GetEventPromoBanner(string eventName)
    {
        string key = "event_promo_banner_" + eventName;
        return GetSprite(GetSpriteName(key), string.Empty);
    }

    public Sprite GetEventInfoBanner(string eventName)
    {
        string key = "event_info_banner_" + eventName;
        return GetSprite(GetSpriteName(key), string.Empty);
    }
}
