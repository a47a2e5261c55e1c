// Stand-in for the LocalizationManager library's Singleton, written from RocketSketch's callers.
namespace LocalizationManager
{
    /// <summary>
    /// Holds the one instance of T, created when the type is first used.
    /// </summary>
    public class Singleton<T> where T : new()
    {
        private static readonly T instance = new T();

        public static T Instance
        {
            get { return instance; }
        }
    }
}
