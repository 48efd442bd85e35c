/*
 * Header toggle for a collapsable debug section. A click flips the button's CTA state, shows or
 * hides the section, and populates the section when it opens. As a profile delegate it keeps the
 * toggle state, together with whatever the section writes, in one dictionary keyed by Id.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using MelriLor.Core.Storage;
using MelriLor.UI;
using MelriLor.Localisation;

public class DebugCollapsableButton : MonoBehaviour, IProfileDelegate
{
	[SerializeField]
	private string m_buttonName;

	[SerializeField]
	private UberButton m_button;

	[SerializeField]
	private DebugCollapsableSection m_contents;

	public string ButtonName { get { return m_buttonName; } }
	public UberButton Button { get { return m_button; } }

	/// <summary>
	/// This is the storage key, so each button needs a distinct name to keep its saved data apart.
	/// </summary>
	public string Id { get { return "DebugSection" + m_buttonName; } }

	void Awake()
	{
		m_button.onClick.AddListener(OnButtonPressed);
	}

	public void OnButtonPressed()
	{
		m_button.ToggleCTA();
		bool active = m_button.IsCTA;

		m_contents.SetVisible(active);

		if (active)
		{
			m_contents.Populate();
		}
	}

	public void SaveProfile()
	{
		DictionaryValue dict = KeyValueStorage.GrabDictionary(Id);
		// The dictionary is cleared first so that keys the section no longer writes don't linger.
		// The section writes its own keys between this call and FinishBulk.
		dict.BulkClear();

		dict.BulkSet("m_toggled", m_button.IsCTA);

		m_contents.SaveProfile(dict);

		dict.FinishBulk();
	}

	public void LoadProfile()
	{
		DictionaryValue value;
		if (KeyValueStorage.TryGetKeyValue<DictionaryValue>(Id, out value))
		{
			// Section data is loaded before the section is reopened, so the Populate that
			// OnButtonPressed triggers sees the restored values. With no stored dictionary,
			// nothing changes.
			m_contents.LoadProfile(value);

			bool toggled = value.SafeGet<bool>("m_toggled", false);
			if(toggled != m_button.IsCTA)
			{
				OnButtonPressed();
			}
		}
	}
	
	public void PostLoadProfile()
	{
		m_contents.PostLoadProfile();
	}
}
