// Stand-in for the LazyHelpers utility library: SkiGame.LevelDataManager imports its namespace but calls none of its
// members, and a namespace needs a type to exist.
namespace LazyHelpers
{
    internal static class LazyHelpersNamespace { }
}
