/// <summary>
/// A manager set up by the boot once every manager exists, and shut down when the app goes away.
/// </summary>
public interface IInitialised
{
    void Initialise();

    void Shutdown();
}
