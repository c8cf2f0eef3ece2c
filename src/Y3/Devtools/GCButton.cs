/*
 * Keeps one GCButton that persists across scene loads; Init creates it on demand and Instance
 * returns it.
 */
using UnityEngine;
namespace Y3.Devtools
{
    public class GCButton : MonoBehaviour
    {
        private static GCButton instance;

        public static GCButton Instance
        {
            get { return instance; }
        }
        public int d1 = 0;
        public int d2 = 0;
        public bool show = false;

        public static void Init()
        {
            // Unity's bool check is also false for a destroyed instance, so Init then builds a new
            // one.
            if (instance) return;

            GameObject go = Instantiate(new GameObject());

            instance = go.AddComponent<GCButton>();
            DontDestroyOnLoad(go);
        }
    }
}
