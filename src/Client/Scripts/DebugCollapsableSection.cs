/*
 * Base for the contents of a collapsable debug section; every hook is an empty virtual, so
 * subclasses override only what they need.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using MelriLor.Core.Storage;
using MelriLor.UI;
using MelriLor.Localisation;

public class DebugCollapsableSection : MonoBehaviour
{
	public virtual void Populate()
	{
	}

	public virtual void LoadProfile(DictionaryValue data)
	{
	}

	public virtual void PostLoadProfile()
	{
	}

	public virtual void SaveProfile(DictionaryValue data)
	{
	}
}
