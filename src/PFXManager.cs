/*
 * Plays named particle effects, which are loaded from config into entries keyed by name.
 * Initialize must run before Play, which refuses to play until it has. Play takes a pooled
 * instance through ObjectPoolManager and attaches it to a holder. It also schedules the instance's
 * release for half a second after the prefab's duration. A separate config map turns candidate
 * names into effect keys.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Alvedex;

public class PFXManager : MonoBehaviourSingleton< PFXManager >
{
    private const float OBJECT_POOL_RELEASE_DELAY = 0.5f;

    private Dictionary< string, PFXEntry > m_pfxList = new Dictionary<string, PFXEntry>();
    private Dictionary< string, string > m_selectCandidatePfx;

    private bool m_initialized;
    
    /// <summary>
    /// The manager is marked initialized even when the config fails to load. After that, Play
    /// reports names as unregistered rather than reporting the manager as uninitialized.
    /// </summary>
    public IEnumerator Initialize()
    {
        PFXConfig pfxConfig = ConfigManager.instance.GetConfig< PFXConfig >( "config", "pfx", false );

        if( pfxConfig != null )
        {
            m_selectCandidatePfx = pfxConfig.selectCandidatePfx;
            
            CreateEntries( pfxConfig );
            PrewarmAssets();
        }else
        {
            Debug.LogWarning( "unable to load pfx config." );
        }

        m_initialized = true;

        yield return null;
    }

    /// <summary>
    /// An item is skipped with a warning if it is null, has no name or prefab, or fails to load
    /// from "intro/Particles/". It is also skipped if its prefab lacks a root ParticleSystem. The
    /// duration is read from that root system only.
    /// </summary>
    private void CreateEntries( PFXConfig pfxConfig )
    {
        if( pfxConfig.pfxItems != null )
        {
            foreach( PFXItemConfig pfxItemConfig in pfxConfig.pfxItems )
            {
                if( pfxItemConfig == null )
                {   
                    Debug.LogWarning( "pfx item config is null." );
                    continue;
                }

                if( string.IsNullOrEmpty(pfxItemConfig.name) )
                {
                    Debug.LogWarning( "pfx item name is null or empty." );
                    continue;
                }

                if( string.IsNullOrEmpty(pfxItemConfig.prefab) )
                {
                    Debug.LogWarning( "pfx item prefab is null or empty." );
                    continue;
                }

                string prefabName = "intro/Particles/" + pfxItemConfig.prefab;

                GameObject prefab = AssetBundleManager.instance.GetResource(prefabName) as GameObject;

                if( prefab == null )
                {
                    Debug.LogWarning( "unable to load prefab resource " + pfxItemConfig.prefab + "." );
                    continue;
                }

                ParticleSystem prefabParticleSystem = prefab.GetComponent< ParticleSystem >();
                if( prefabParticleSystem == null )
                {
                    Debug.LogWarning( "prefab " + pfxItemConfig.prefab + " does not have a particle system." );
                    continue;
                }

                PFXEntry entry = new PFXEntry();
                entry.name = pfxItemConfig.name;
                entry.prefab = prefab;
                entry.seedOnPlay = pfxItemConfig.seedOnPlay;
                entry.duration = prefabParticleSystem.duration;
                // A duplicate name in the config replaces the earlier entry.
                m_pfxList[ entry.name ] = entry;
            }
        }
    }

    private void PrewarmAssets()
    {
    }

    /// <summary>
    /// Returns null without a warning on low-end devices, and with a warning when not initialized,
    /// when the name is unknown or when the holder is null. The returned object goes back to the
    /// pool automatically, so callers should not hold it past the release time. For example, an
    /// effect with a duration of 2 seconds is released 2.5 seconds after Play.
    /// </summary>
    public GameObject Play( string pfxName, GameObject pfxHolder )
    {
        if (Alvedex.QualitySettingsHelper.IsLowEndDevice())
        {
            return null;
        }

        if( !m_initialized )
        {
            Debug.LogWarning( this.GetType().Name + " is not initialized yet." );
            return null;
        }

        if( !m_pfxList.ContainsKey( pfxName ) )
        {
            Debug.LogWarning( pfxName + " is not a registered pfx." );
            return null;
        }

        if( pfxHolder == null )
        {
            Debug.LogWarning( "pfx holder is null." );
            return null;
        }

        PFXEntry entry = m_pfxList[ pfxName ];

        GameObject pfxObject = ObjectPoolManager.instance.Get( entry.prefab );

        // Every system in the effect gets the same seed, taken from the current frame number.
        if( entry.seedOnPlay )
        {
            ParticleSystem[] particleSystems = pfxObject.GetComponentsInChildren< ParticleSystem >();
            foreach( ParticleSystem particleSystem in particleSystems )
            {
                particleSystem.randomSeed = (uint)Time.frameCount;
            }
        }

        // Passing false keeps the instance's local position, rotation and scale, now relative to
        // the holder.
        pfxObject.transform.SetParent(pfxHolder.transform, false);


        ObjectPoolManager.instance.Release( pfxObject, entry.duration + OBJECT_POOL_RELEASE_DELAY );

        return pfxObject;
    }

    /// <summary>
    /// Returns null when the config did not load or the name has no mapping. A null name makes
    /// ContainsKey throw.
    /// </summary>
    public string GetSelectCandidatePfx(string candidateName)
    {
        string pfxKey = null;

        if (m_selectCandidatePfx != null && m_selectCandidatePfx.ContainsKey(candidateName))
        {
            pfxKey = m_selectCandidatePfx[candidateName];
        }

        return pfxKey;
    }


}
