using UnityEngine;

/// <summary>
/// Holds the stars won attacking (and kept defending) in PvP raids, saved with the profile.
/// </summary>
public class StarManager : MonoBehaviour, IProfileDelegate
{
    private StarWallet m_attackStarWallet;

    private void Awake()
    {
        m_attackStarWallet = new StarWallet(this, "asw");
    }

    public StarWallet AttackStarWallet { get { return m_attackStarWallet; } }

    #region IProfileDelegate

    public string Id { get { return GetType().Name; } }

    public void SaveProfile()
    {
        m_attackStarWallet.SaveProfile();
    }

    public void LoadProfile()
    {
        m_attackStarWallet.LoadProfile();
    }

    public void PostLoadProfile()
    {
        // Nothing depends on the stars once loaded.
    }

    #endregion
}
