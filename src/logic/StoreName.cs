/*
 * Stores the game can be built for, numbered from zero.
 */
namespace lanraro.scripts.logic
{
    public enum StoreName
    {
        Google = 0,
        Apple = 1,
        Amazon = 2
    }
}
