/*
 * Gives each subclass type one shared instance. The getter returns the cached instance, otherwise
 * finds one in the scene, otherwise creates a GameObject named after the type, and Awake destroys
 * any later duplicate object.
 */
using UnityEngine;

namespace Advent.Games.SnowballFight
{
public abstract class SingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;
    protected static bool applicationIsQuitting { get; set; }

    public static T Instance
    {
        get
        {
            // Once quitting has started, the getter returns null instead of creating a new object
            // during teardown.
            if (applicationIsQuitting)
            {
                return null!;
            }
            
            if (instance != null)
            {
                return instance;
            }
            
            instance = FindFirstObjectByType<T>();

            if (instance != null)
            {
                return instance;
            }
            
            GameObject singletonObject = new GameObject(typeof(T).Name);
            instance = singletonObject.AddComponent<T>();

            return instance;
        }
    }

    protected virtual void OnApplicationQuit()
    {
        applicationIsQuitting = true;
    }

    protected virtual void Awake()
    {
        // destroy any extra instance
        if (instance != null && instance != this)
        {
            Destroy(gameObject); 
            return;
        }

        instance = this as T;
    }
}
}
