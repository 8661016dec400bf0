/*
 * Names the two battle sides that ResultUI.SetResult switches on.
 */
namespace MemeWar.Runtime.Battle
{
    public enum TeamType
    {
        Left = 0,
        Right = 1,
    }
}
