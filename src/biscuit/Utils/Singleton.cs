/*
 * Lazily creates one shared instance of a plain class T on first access to Instance, under a lock
 * so concurrent first calls build it only once.
 */
namespace biscuit.Utils
{
    public class Singleton<T> where T : new()
    {
        private static T _instance;

        private static readonly object _lock = new object();

        protected Singleton() { }

        public static T Instance
        {
            get
            {
                lock (_lock)
                {
                    if (_instance == null)
                    {
#pragma warning disable 219
                        T t = default(T);
#pragma warning restore 219

                        // For reference types default(T) is null, so the else branch builds a new
                        // T with its parameterless constructor.
                        if (default(T) != null)
                        {
                            t = default(T);
                            _instance = t;
                        }
                        else
                        {
                            _instance = new T();
                        }
                    }
                }

                return _instance;
            }
        }
    }
}
