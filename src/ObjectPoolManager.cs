/*
 * Keeps reusable instances of prefabs and asset-bundle assets so that spawning an object can reuse
 * an inactive one instead of instantiating again. Each instance is stored in a list under a string
 * key: the asset path, or the prefab's name. An object counts as free exactly when it is inactive,
 * so Release and any other code that deactivates it give it back. Get hands out the first free
 * instance or creates one and adds it to the cache. It then runs PoolAwake at once and PoolStart
 * at end of frame. On every scene load, pending coroutines stop and all pooled objects are
 * deactivated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UxCore;
using Alvedex;

public class ObjectPoolManager : MonoBehaviourSingleton< ObjectPoolManager >
{

    [Serializable]
    public class ObjectPoolItem
    {
        public GameObject gameObject;
        public string key;
        /// <summary>
        /// A null gameObject reads as inactive, and setting the value on it does nothing. An object
        /// in use under an inactive parent still reads as active.
        /// </summary>
        public bool active
        {
            get
            {
                if( gameObject != null )
                {
                    return gameObject.activeSelf;
                }else
                {
                    return false;
                }
            }
            set
            {
                if( gameObject != null )
                {
                    gameObject.SetActive( value );
                }
            }
        }
    }

    private Dictionary< string, List< ObjectPoolItem > > m_pool = new Dictionary<string, List< ObjectPoolItem >>();
    public Transform cachePool;
    public RectTransform cacheUIPool;

    private int m_cacheHits = 0;

    public int cacheHits
    {
        get
        {
            return m_cacheHits;
        }
    }

    /// <summary>
    /// Keeping the manager across loads also keeps the cachePool and cacheUIPool children, if they
    /// sit under it. Subscribing here is what lets OnSceneLoaded return everything to the pool.
    /// </summary>
    void Awake()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
        DontDestroyOnLoad( gameObject );
        GameObject childGameObject = new GameObject();
        childGameObject.name = "ObjectPoolPreRenderer";
        childGameObject.transform.parent = transform;
        transform.position = Vector3.zero;
    }

    /// <summary>
    /// Releases every active instance with no delay. With a zero delay, Release deactivates the
    /// object before it returns. The dictionary itself is not changed while it is iterated.
    /// </summary>
    public void ResetAllCache() 
    {
        foreach( var itemList in m_pool.Values ) 
        {
            foreach( var item in itemList ) 
            {
                if( item.active ) 
                {
                    ObjectPoolManager.instance.Release( item.gameObject );
                }
            }
        }
    }

    #region Prefabs

    /// <summary>
    /// On a miss, the object is built from PrefabManager's prefab if there is one, else from the
    /// asset bundle. The key stays the asset path in both cases. Objects created in either way get
    /// the same awake calls. Returns null if neither source yields an object, and AwakeObject then
    /// does nothing useful.
    /// </summary>
    public GameObject Get( string assetPath )
    {
        GameObject result = GetFromCache( assetPath );

        if( result == null )
        {
            GameObject prefabGameObject = PrefabManager.instance.GetPrefab( assetPath, false );
            if( prefabGameObject != null )
            {
                result = GameObject.Instantiate( prefabGameObject ) as GameObject;
            }
            else
            {
                result = AssetBundleManager.Instantiate( assetPath );
            }

            if( result != null )
            {
                AddToCache( assetPath, result );
            }
        }else
        {
            m_cacheHits++;
        }

        AwakeObject( result );

        return result;
    }
    

    /// <summary>
    /// Instances are keyed by the resource's name, so any resources sharing a name draw from one
    /// list. A prefab that PrefabManager registers under that name takes precedence over the object
    /// passed in.
    /// </summary>
    public GameObject Get( GameObject gameObjectResource )
    {
        GameObject result = GetFromCache( gameObjectResource.name );

        if( result == null )
        {
            GameObject prefabGameObject = PrefabManager.instance.GetPrefab( gameObjectResource.name, false );
            if( prefabGameObject != null )
            {
                result = GameObject.Instantiate( prefabGameObject ) as GameObject;
            }
            else
            {
                result = GameObject.Instantiate( gameObjectResource ) as GameObject;
            }

            if( result != null )
            {
                AddToCache( gameObjectResource.name, result );
            }
        }else
        {
            m_cacheHits++;
        }

        AwakeObject( result );

        return result;
    }

    /// <summary>
    /// Includes inactive children, so components under disabled children also get PoolAwake. The
    /// coroutine is started even for a null result, and it checks for null itself.
    /// </summary>
    void AwakeObject( GameObject result )
    {
        if( result != null )
        {
            IObjectPoolable[] poolables = result.GetComponentsInChildren< IObjectPoolable >( true );
            foreach( IObjectPoolable poolable in poolables )
            {
                poolable.PoolAwake();
            }
        }
        
        StartCoroutine( AwakeOnNextFrame( result ) );
    }

    /// <summary>
    /// A scene load in the same frame stops this coroutine, so objects fetched then get no
    /// PoolStart.
    /// </summary>
    IEnumerator AwakeOnNextFrame( GameObject result )
    {
        yield return new WaitForEndOfFrame();

        if( result != null )
        {
            IObjectPoolable[] poolables = result.GetComponentsInChildren< IObjectPoolable >( true );
            foreach( IObjectPoolable poolable in poolables )
            {
                poolable.PoolStart();
            }
        }
    }
    public GameObject Get( GameObject gameObjectResource, Vector3 position, Quaternion quaternion )
    {
        GameObject result = Get( gameObjectResource );
        result.transform.position = position;
        result.transform.rotation = quaternion;
        return result;
    }

    #endregion

    #region Cache

    /// <summary>
    /// Returns the first non-destroyed, inactive instance, and activates it before returning so a
    /// second lookup cannot hand it out again. Destroyed entries stay in the list and are only
    /// skipped. Only the root ParticleSystem is restarted, with its children, because reactivation
    /// alone does not replay a system that had finished.
    /// </summary>
    public GameObject GetFromCache( string key )
    {
        if( !m_pool.ContainsKey( key ) )
        {
            return null;
        }

        List< ObjectPoolItem > itemList = m_pool[ key ];
        foreach( ObjectPoolItem item in itemList )
        {
            if( item.gameObject == null ) continue;
            if( !item.active )
            {
                item.gameObject.SetActive(true);
                ParticleSystem rootParticleSystem = item.gameObject.GetComponent<ParticleSystem>();
                if (rootParticleSystem != null)
                {
                    rootParticleSystem.Play(true);
                }
                return item.gameObject;
            }
        }

        return null;
    }


    /// <summary>
    /// Lists are created on first use of a key and only grow. Marking the instance
    /// DontDestroyOnLoad lets it outlive scene changes along with the manager.
    /// </summary>
    void AddToCache( string key, GameObject item )
    {
        if( item == null )
        {
            throw new UnityException( "A null item is added to the cache: " + key );
        }
        ObjectPoolItem poolItem = new ObjectPoolItem();
        poolItem.gameObject = item;
        poolItem.key = key;

        List< ObjectPoolItem > list = null;

        if( !m_pool.ContainsKey( key ) )
        {
            list = new List< ObjectPoolItem >();
            m_pool[ key ] = list;
        }else
        {
            list = m_pool[ key ];
        }

        list.Add( poolItem );

        DontDestroyOnLoad( item );
    }

    /// <summary>
    /// Exposes the live dictionary, so changes through it affect the pool directly.
    /// </summary>
    public Dictionary< string, List< ObjectPoolItem > > objectPool
    {
        get{ return m_pool; }
    }

    #endregion

    #region Substractive

    public void Release( GameObject go, float time = 0.0f )
    {
        StartCoroutine( ReleaseDelay( go, time ) );
    }

    /// <summary>
    /// Unity runs a coroutine up to its first yield inside StartCoroutine. With a delay of zero or
    /// less, the object is therefore deactivated during the Release call itself, and the null check
    /// fires before any wait.
    /// </summary>
    IEnumerator ReleaseDelay( GameObject go, float time )
    {
        if( !go )
        {
            throw new UnityException( "ObjectPool: gameObject is already null." );
        }
        if( time > 0.0f )
        {
            yield return new WaitForSeconds( time );
        }

        Deactivate( go );
    }

    /// <summary>
    /// Objects with a RectTransform go under the UI cache so they stay within a Canvas hierarchy.
    /// Other objects go under cachePool. Passing false keeps their local transform values. If
    /// cacheUIPool is unset, the UI object is only deactivated and stays under its current parent.
    /// </summary>
    void Deactivate( GameObject go )
    {
        if( go != null )
        {
            go.SetActive( false );

            RectTransform rectTransform = go.GetComponent< RectTransform >();
            if( rectTransform )
            {
                if( cacheUIPool )
                {
                    UIUtil.AttachChild( cacheUIPool.gameObject, go, false );
                }else
                {
                    Debug.LogWarning( "cacheUIPool is null." );
                }
            }else
            {
                go.transform.SetParent( cachePool, false );
            }
        }
    }

    #endregion

    #region Prewarm
    /// <summary>
    /// All instances are taken before any is released. Taking and releasing one at a time would
    /// hand back the same instance each time. For example, with amount 3, the first Get stays
    /// active, so the second and third miss the cache and create new objects. Releasing all three
    /// then leaves three free instances. An amount of 0 does nothing, and a negative amount throws
    /// when the array is created.
    /// </summary>
    public void PreWarm( string assetPath, int amount = 1 )
    {
        GameObject[] gos = new GameObject[ amount ];

        for( int i = 0; i < amount; i++ )
        {
            GameObject go = Get( assetPath );
            if( go != null )
            {
                WarmUp( go );
            }
            gos[ i ] = go;
        }

        for( int i = 0; i < amount; i++ )
        {
            GameObject go = gos[ i ];
            if( go != null )
            {
                ObjectPoolManager.instance.Release( go );
            }
        }
    }

    public void PreWarm( GameObject prefabGameObject, int amount = 1 )
    {
        GameObject[] gos = new GameObject[ amount ];

        for( int i = 0; i < amount; i++ )
        {
            GameObject go = Get( prefabGameObject );
            if( go != null )
            {
                WarmUp( go );
            }
            gos[ i ] = go;
        }

        for( int i = 0; i < amount; i++ )
        {
            GameObject go = gos[ i ];
            if( go != null )
            {
                ObjectPoolManager.instance.Release( go );
            }
        }
    }

    private void WarmUp( GameObject go )
    {
        CameraPreLoad( go );
    }

    /// <summary>
    /// Instantiates straight from the asset bundle without using the pool, and leaves the returned
    /// object active for the caller.
    /// </summary>
    public GameObject CameraPreLoad( string prefabPath )
    {
        GameObject go = AssetBundleManager.Instantiate( prefabPath );
        if( go != null )
        {
            CameraPreLoad( go );
        }
        return go;
    }

    /// <summary>
    /// Requires a non-null object. UI objects are put under the UIManager so the main camera can
    /// draw them in this one forced render.
    /// </summary>
    public void CameraPreLoad( GameObject go )
    {
        RectTransform rectTransform = go.transform as RectTransform;
        if( rectTransform != null )
        {
            UIUtil.AttachChild( UIManager.instance.gameObject, go, false );
        }

        Camera mainCamera = UIUtil.GetMainCamera();
        if( mainCamera )
        {
            mainCamera.Render();
        }
        else
        {
            Debug.LogWarning( "No Camera specified" );
        }
    }

    #endregion

    /// <summary>
    /// Deactivates every pooled object, including ones still held by callers, so all of them become
    /// free for the next Get.
    /// </summary>
    private void DeactivateAllObjects()
    {
        foreach( string key in objectPool.Keys )
        {
            foreach( ObjectPoolItem item in objectPool[ key ] )
            {
                Deactivate( item.gameObject );
            }
        }
    }

    void OnApplicationQuit()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Besides delayed releases, stopping all coroutines also cancels pending PoolStart calls.
    /// </summary>
    void OnSceneLoaded( Scene scene, LoadSceneMode mode )
    {
        // Every object is released here, so a delayed release still waiting would later take back
        // an object that a new owner got from the pool.
        StopAllCoroutines();
        DeactivateAllObjects();
    }
}
