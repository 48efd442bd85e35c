/// <summary>
/// A unit whose attacks and death are timed by its animation: the animation's events call back into it.
/// </summary>
public interface IAnimatedUnit
{
    // The attack animation reached the frame where the hit lands
    void HandleAnimDealDamage();

    // The death animation has finished playing
    void HandleAnimDeathComplete();
}
