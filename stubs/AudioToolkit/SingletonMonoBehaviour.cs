// Stand-in for ClockStone Audio Toolkit's SingletonMonoBehaviour<T>: the one instance in the scene, made when first asked for.
using UnityEngine;

public abstract class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject(typeof(T).Name).AddComponent<T>();
            }
            return instance;
        }
    }

    public static bool DoesInstanceExist()
    {
        return instance != null;
    }

    protected virtual void Awake()
    {
        if (instance == null)
        {
            instance = this as T;
        }
    }
}
