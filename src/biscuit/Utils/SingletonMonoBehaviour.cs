/*
 * Gives a component type T one shared instance: Instance returns an existing T found in the scene
 * or, if none exists, creates a GameObject carrying a new T. Once any object of this type is
 * destroyed, Instance returns null from then on.
 */
using UnityEngine;

namespace biscuit.Utils
{
    public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        private static readonly object _lock = new object();

        private static bool applicationIsQuitting = false;


        protected SingletonMonoBehaviour() { }

        public static T Instance
        {
            get
            {
              
                if (applicationIsQuitting)
                {
                    return null;
                }

                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = (T)FindObjectOfType(typeof(T));

                        // With more than one T in the scene, the first one found is returned
                        // without creating anything.
                        if (FindObjectsOfType(typeof(T)).Length > 1)
                        {
                            return _instance;
                        }
                        if (_instance == null)
                        {
                            GameObject singleton = new GameObject();
                            _instance = singleton.AddComponent<T>();
                            singleton.name = "(SingletonMonoBehaviour) " + typeof(T).ToString();
                            // The created object survives scene loads so the instance stays valid.
                            DontDestroyOnLoad(singleton);
                        }
                    }

                    return _instance;
                }
            }
        }

        public void OnDestroy()
        {
            // The flag is set before OnFinalize, the hook subclasses override for their own
            // teardown.
            applicationIsQuitting = true;
            OnFinalize();
        }

        public virtual void OnFinalize()
        {

        }
    }
}
