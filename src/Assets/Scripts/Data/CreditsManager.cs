/*
 * Loads the credits database through IDataLoader and exposes it. UpdateTime and AddTime have empty
 * bodies, so time has no effect here.
 */
using UnityEngine;

public class CreditsManager : MonoBehaviour, IDataLoadable
{
    private CreditsDatabase m_credits;

    public CreditsDatabase Credits
    {
        get
        {
            return this.m_credits;
        }
    }

    public void LoadData(IDataLoader loader)
    {
        loader.Load<CreditsDatabase>("Data/CreditsDatabase", ref this.m_credits);
    }

    public void UpdateTime(double deltaTime)
    {
    }

    public void AddTime(double deltaTime)
    {
    }
}
