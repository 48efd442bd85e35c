/*
 * Builds named analytic events as a map of attribute names to IConvertible values through
 * chainable Add methods, then hands each event to the static Analytics.Send. AnalyticsProvider is
 * the ScriptableObject base that concrete back ends extend; session, sending and monetisation
 * calls must be implemented, while user IDs, experiments and timers default to doing nothing.
 */
using System;
using System.Collections.Generic;
using MelriLor.Core;
using MelriLor.Core.Collections;
using UnityEngine;

namespace MelriLor.Analytics
{
    /// <summary>
    /// Hold data about a specific analytic event.
    /// </summary>
    public class AnalyticEvent
    {
        public string Name { get; private set; }
        /// <summary>
        /// Keyed by attribute name, so adding the same name again overwrites the earlier value
        /// instead of adding a second entry.
        /// </summary>
        public Dictionary<string, IConvertible> Attributes = new Dictionary<string, IConvertible>();

        public AnalyticEvent(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Returns this so calls chain, e.g. new AnalyticEvent("x").AddInt("level", 3).Send().
        /// </summary>
        public AnalyticEvent AddString(string name, string Value)
        {
            // Null and empty strings are logged and dropped, leaving any value already stored
            // under this name untouched.
            if (string.IsNullOrEmpty(Value))
            {
                Log.Error("{0} value was null - Ignoring", name);
                return this;
            }
        
            Attributes[name] = Value;
            return this;
        }
        
        public AnalyticEvent AddInt(string name, int Value)
        {
            Attributes[name] = Value;
            return this;
        }
        
        public AnalyticEvent AddFloat(string name, float Value)
        {
            Attributes[name] = Value;
            return this;
        }
        
        public AnalyticEvent AddDouble(string name, double Value)
        {
            Attributes[name] = Value;
            return this;
        }

        /// <summary>
        /// Generic form: a null or empty string is rejected as in AddString, while a null of any
        /// other type is stored as default(T) instead of being skipped.
        /// </summary>
        public AnalyticEvent Add<T>(string name,T value) where T : IConvertible
        {
            if (typeof(T)==typeof(string))
            {
                if (value == null || value.ToString() == string.Empty)
                {
                    Log.Error("{0} value was null",name);
                    return this;
                }
            }
            
            if (value==null)
            {
                Attributes[name]= default(T);
                return this;
            }
            
            Attributes[name] = value;
            return this;
        }
        
        /// <summary>
        /// Passes the whole event, attributes included, to the static Analytics.Send.
        /// </summary>
        public void Send()
        {
            Analytics.Send(this);
        }

        public override string ToString()
        {
            return string.Format("{0}", Name);
        }
    }

    public abstract class AnalyticsProvider : ScriptableObject
    {
        public abstract void ResumeSession();
        public abstract void PauseSession();
        public abstract void Send(AnalyticEvent analyticEvent);
        public abstract void MonetisationEvent(string type, float price, string currency_code, string formatted_price, int quantity, Dictionary<string, object> transactionData);
        public virtual void SetUserID(string userId){}
        public virtual void BeginExperiment( string experimentName ){}
        public virtual void EndExperiment(){}
    
        public virtual void StartTimer(string timerName) { }
        public virtual void StopAllTimers() { }
    }
}
