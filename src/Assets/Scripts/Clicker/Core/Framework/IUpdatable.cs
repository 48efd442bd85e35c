namespace Clicker.Core
{
    /// <summary>
    /// Driven by the UpdatableManager: UpdateTime every frame, AddTime for time spent away from the game.
    /// </summary>
    public interface IUpdatable
    {
        void UpdateTime(double deltaTime);

        void AddTime(double deltaTime);
    }
}
