using eTiling.ApplicationConfig;

namespace eTiling
{
    /// <summary>
    /// Holds the factory of the edition's forms; the standard edition's until Initialize sets
    /// another.
    /// </summary>
    internal static class TilingFactory
    {
        private static ITilingFactory instance;

        public static ITilingFactory Instance
        {
            get { return instance ?? (instance = new StandardTilingFactory()); }
        }

        public static void Initialize(ITilingFactory factory)
        {
            instance = factory;
        }
    }
}
