/*
 * Lock state of a level; LevelSelectItem shows no lock, a silver lock or a gold lock.
 */
namespace lanraro.scripts.logic
{
    public enum Level
    {
        Unlocked = 0,
        Locked = 1,
        LockedBonus = 2
    }
}
