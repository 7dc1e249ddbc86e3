/*
 * State contract for a bonus button, moving to the state passed in.
 */
namespace lanraro.scripts.logic.bonusbuttonstate
{
    public interface IStateBonusButton
    {
        void ChangeState(IStateBonusButton stateBonusButton);
    }
}
