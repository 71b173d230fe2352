/*
 * Keeps one instance of a component type: the first to wake registers itself, later ones destroy
 * their GameObject, and Instance falls back to a scene search.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : Component
{
    private static T _instance;
    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(T)) as T;
            }
            return _instance;
        }
    }

    /// <summary>
    /// Subclasses that override Awake must call base.Awake, or registration and duplicate removal
    /// are skipped.
    /// </summary>
    public virtual void Awake()
    {
        if (_instance == null)
        {
            _instance = this as T;
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
