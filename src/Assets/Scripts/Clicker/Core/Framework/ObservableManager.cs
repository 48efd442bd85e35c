using System.Collections.Generic;

namespace Clicker.Core
{
    /// <summary>
    /// A singleton manager keeping a list of observers that it calls on (e.g. Profile and its IProfileDelegates).
    /// </summary>
    public abstract class ObservableManager<TSelf, TObserver> : SingletonInstance<TSelf> where TSelf : ObservableManager<TSelf, TObserver>
    {
        protected List<TObserver> m_observables = new List<TObserver>();

        public void Register(TObserver observer)
        {
            if (observer != null && !m_observables.Contains(observer))
            {
                m_observables.Add(observer);
            }
        }

        public void Deregister(TObserver observer)
        {
            m_observables.Remove(observer);
        }
    }
}
