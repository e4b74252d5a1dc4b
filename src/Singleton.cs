/*
 * Gives each derived component type one persistent instance. Instance returns the cached object,
 * finds one in the scene, or creates a new GameObject carrying the component. Awake registers the
 * first object to wake, marks it to survive scene loads, and destroys the GameObject of any object
 * that wakes while an instance is already set.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : Component
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            //Если не существует единственного объекта, создаем его
            if (_instance == null)
            {
                _instance = FindFirstObjectByType<T>();

                if (_instance == null)
                {
                    var obj = new GameObject { name = typeof(T).Name };
                    _instance = obj.AddComponent<T>();
                }
            }
            return _instance;
        }
    }

    public virtual void Awake()
    {
        //При таком условии - объект будет вечным
        if (_instance == null)
        {
            _instance = this as T;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
