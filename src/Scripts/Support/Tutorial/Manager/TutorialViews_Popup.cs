/*
 * Runs the speech popup. Show pulls the next line from the tutorial manager's speech queue and
 * displays it. Each tap or back press made after TAP_FREQUENCY seconds fires the dismissed event
 * and moves on to the next line. When the queue is empty, the popup plays the dismiss sound and
 * triggers the outro animations, and the animation-complete callback then asks the view controller
 * to hide it. For each line it localises the text, picks the bubble layout from the speaker's
 * bubble type, plays a full intro only when needed and shows the matching portrait.
 */
using System;
using MelriLor.Core;
using MelriLor.Core.Collections;
using MelriLor.Core.Storage;
using MelriLor.Localisation;
using MelriLor.UI;

using UnityEngine;
using UnityEngine.UI;

public sealed class TutorialPopup : MonoBehaviour, IAnimationStateCompleteListener
{
	[Serializable]
	public class CharacterImages : SerializableDictionary<string, Image> { }
	
	/// <summary>
	/// Seconds a line must stay on screen before the tap prompt appears and taps are accepted.
	/// ShowText resets the timer for each new line.
	/// </summary>
	const float TAP_FREQUENCY    = 0.6f;

	[SerializeField]
	CharacterImages m_characters;
	[SerializeField]
	GameObject m_tapToContinuePrompt;
	[SerializeField]
	SmartText[] m_textFields;
	[SerializeField]
	GameObject m_withCharacter;
	[SerializeField]
	GameObject m_noCharacter;
	[SerializeField]
	GameObject m_boss;
	[SerializeField]
	Image m_darkenator;
	[SerializeField]
	Animator m_animator;
	
	float m_elapsedTime;
	bool m_isOpen = false;
	
	TutorialCharacterData m_currentCharacter = null;

	/// <summary>
	/// Set while the outro plays, so that OnAnimationComplete hides the popup instead of refreshing
	/// the bubble layouts.
	/// </summary>
	bool m_isWaitingForClose;

	public bool Open => m_isOpen;

    public void Show()
    {
	    m_isWaitingForClose = false;
	    ResetAllTriggers();
	    gameObject.SetActive(true);
	    ShowNextText();
    }

    public void Hide()
    {
	    m_isWaitingForClose = false;
	    ResetAllTriggers();
	    gameObject.SetActive(false);
	    m_isOpen = false;
    }

    
    /// <summary>
    /// Clears every trigger so that an intro, outro or new-text trigger left over from an earlier
    /// state cannot fire after Show, Hide or a change of speaker.
    /// </summary>
    void ResetAllTriggers()
    {
	    m_animator.ResetTrigger("IntroWithCharacter");
	    m_animator.ResetTrigger("IntroNoCharacter");
	    m_animator.ResetTrigger("IntroBoss");
	    m_animator.ResetTrigger("OutroWithCharacter");
	    m_animator.ResetTrigger("OutroNoCharacter");
	    m_animator.ResetTrigger("OutroBoss");
	    m_animator.ResetTrigger("NewText");
    }

    void Update()
    {
	    m_elapsedTime += Time.deltaTime;

	    // Example: 0.3 seconds after a line appears the prompt stays hidden, and from 0.6 seconds
	    // on it shows.
	    bool show = m_elapsedTime >= TAP_FREQUENCY;
	    if (m_tapToContinuePrompt.activeSelf != show)
	    {
		    m_tapToContinuePrompt.SetActive(show);
	    }
    }
    
    public void OnInteraction()
	{
		if (m_elapsedTime >= TAP_FREQUENCY)
		{
			TutorialEvents.FireOnTutorialDismissed();
			ShowNextText();
		}
	}

	/// <summary>
	/// Returns true even when it is too early to advance, so the back press is consumed whenever
	/// the popup is active.
	/// </summary>
	public bool BackPressed()
	{
		if (m_elapsedTime >= TAP_FREQUENCY)
		{
			OnInteraction();
		}
		
		return true;
	}

	void ShowNextText()
	{
	    TutorialSpeechData data = ManagerCollection.Get<TutorialManager>().SpeechQueue.PopText();

	    if (data == null)
	    {
		    // Clearing the last speaker means the next line plays its speaker's sound again, even
		    // if the speaker is the same.
		    m_lastShownCharacterID = null;
		    ManagerCollection.Get<SoundManager>().PlaySoundType(SFXAudioKey.TutorialPopup_Dismiss);
		    m_darkenator.enabled = false;
		    AnimateOut();
		    return;
	    }

	    ShowText(data);
	}

	void ShowText(TutorialSpeechData data)
	{
	    m_elapsedTime = 0;
	    string str = Singleton<Localisation>.Instance.Translate(data.ID);

	    // The {playername} placeholder is replaced with the value stored under dkc.pvp.name.
	    if (str.Contains("{playername}"))
	    {
		    str = str.Replace("{playername}", (string)KeyValueStorage.GetValue("dkc.pvp.name", String.Empty));
	    }
	    
	    foreach (SmartText t in m_textFields)
	    {
		    t.SetText(str);
	    }

	    TutorialCharacterData character = ManagerCollection.Get<TutorialManager>().TutorialData.GetCharacter(data.Character);

	    m_withCharacter.SetActive(character.BubbleType == TutorialCharacterData.SpeechBubbleType.WithCharacter);
	    m_noCharacter.SetActive(character.BubbleType == TutorialCharacterData.SpeechBubbleType.NoCharacter);
	    m_boss.SetActive(character.BubbleType == TutorialCharacterData.SpeechBubbleType.Boss);

	    // The trigger name is built from the bubble type's enum name (Boss gives IntroBoss), so
	    // the animator's trigger names must match the enum names.
	    string inAnim = $"Intro{character.BubbleType}";
	    // A full intro plays only when the popup was closed or the speaker changed. The same
	    // speaker continuing just gets the NewText trigger.
	    if (!m_isOpen || m_currentCharacter != character)
	    {
		    m_currentCharacter = character;
		    ResetAllTriggers();
		    m_animator.SetTrigger(inAnim);
		    m_isOpen = true;
	    }
	    else
	    {
		    m_animator.SetTrigger("NewText");
	    }

	    m_darkenator.enabled = character.BubbleType == TutorialCharacterData.SpeechBubbleType.WithCharacter;

	    // The speaker's own sound plays only when the speaker differs from the previous line's. A
	    // repeated speaker gets the dismiss sound instead.
	    if (m_lastShownCharacterID != data.Character)
	    {
		    ManagerCollection.Get<SoundManager>().PlaySoundType(character.AudioKey);
		    m_lastShownCharacterID = data.Character;
	    }
	    else
	    {
		    ManagerCollection.Get<SoundManager>().PlaySoundType(SFXAudioKey.TutorialPopup_Dismiss);
	    }
	    
	    // All portraits are hidden first, so at most one stays visible afterwards.
	    foreach (Image img in m_characters.m_values)
	    {
		    img.gameObject.SetActive(false);
	    }

	    // A portrait keyed by character identifier and face is preferred, then one keyed by the
	    // identifier alone. If neither exists, no portrait shows.
	    string lookupKeyWithFace = $"{character.CharacterIdentifier}:{data.Face}";
	    if (m_characters.ContainsKey(lookupKeyWithFace))
	    {
		    m_characters[lookupKeyWithFace].gameObject.SetActive(true);
	    }
	    else if (m_characters.ContainsKey(character.CharacterIdentifier))
	    {
		    m_characters[character.CharacterIdentifier].gameObject.SetActive(true);
	    }
    }

    string m_lastShownCharacterID = String.Empty;
	
	void AnimateOut()
	{

		// Play the hide popup animation
		m_isOpen = false;
		m_isWaitingForClose = true;
		
		// Might not be showing
		m_animator.SetTrigger("OutroWithCharacter");
		// These triggers are not cleared here, so unused ones stay set until the next Show or Hide
		// resets them.
		m_animator.SetTrigger("OutroNoCharacter");
		m_animator.SetTrigger("OutroBoss");
	}

	/// <summary>
	/// After an outro, this hides the popup through the view controller, whose Hide call also
	/// clears the waiting flag. Otherwise it reapplies the current speaker's bubble layout.
	/// </summary>
	public void OnAnimationComplete(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
	    if (m_isWaitingForClose)
	    {
		    ManagerCollection.Get<TutorialManager>().ViewController.HidePopup();
	    }
	    else if (m_currentCharacter != null)
	    {
		    m_withCharacter.SetActive(m_currentCharacter.BubbleType == TutorialCharacterData.SpeechBubbleType.WithCharacter);
		    m_noCharacter.SetActive(m_currentCharacter.BubbleType == TutorialCharacterData.SpeechBubbleType.NoCharacter);
		    m_boss.SetActive(m_currentCharacter.BubbleType == TutorialCharacterData.SpeechBubbleType.Boss);
	    }
    }
}
