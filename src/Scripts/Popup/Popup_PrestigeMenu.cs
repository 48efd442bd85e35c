/*
 * Runs the prestige menu: it lists owned artifacts, shows the prestige reward breakdown and the
 * conjure cost, and steps the prestige animator through the states kept in m_prestigeMenuState.
 * Public callbacks move the state on. EntryAnimationFinished turns Entry into Start, Prestige
 * moves Start to PrestigePending, OnScrollShown moves to Confirm, ConfirmPrestige performs the
 * prestige and enters Running, and PrestigeSequenceAnimationFinished marks Completed. Populate
 * reruns whenever the prestige wallet changes while the menu is enabled, and also after a purchase
 * or when artifact info closes. The static NextPrestigeIsFirstNuf flag is read once in Start to
 * choose the first-time sequence, then cleared.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using MelriLor.UI;
using MelriLor.Localisation;

public class PrestigeMenuScreen : Popup
{
    /// <summary>
    /// A frame count added to the sequence's MaxFrames when OnClicked maps a skip point onto the
    /// sequence audio clip.
    /// </summary>
    private const float PRESTIGE02_MAXFRAMES = 203f;
    /// <summary>
    /// This percentage is only formatted into the investment texts here. It is not applied to any
    /// reward in this class.
    /// </summary>
    private const float INVEST_BONUS_PERCENT = 20f;

    public enum State
    {
        /// <summary>
        /// While the state is Entry, Prestige, ConfirmPrestige and CancelPrestige all return early,
        /// until EntryAnimationFinished moves the menu to Start.
        /// </summary>
        Entry = -1,
        Start,
        PrestigePending,
        Confirm,
        Running,
        Completed,
        ConjureRelicOpening,
        ConjureRelicOpened,
    }
    /// <summary>
    /// The flag is static, so it carries over between menu instances. Start copies it into the
    /// animator's FirstNUF bool and resets it to false, so it affects only one opening.
    /// </summary>
    public static bool NextPrestigeIsFirstNuf = false;

    [SerializeField]
    private Transform m_container = null;
    [SerializeField]
    private ArtifactSelectItem m_itemTemplate = null;

    [SerializeField]
    private DKCButton m_prestigeButton = null;
    [SerializeField]
    private Button m_cancelButton = null;

    [Header("Currency")]
    [SerializeField]
    private Text m_currencyText = null;

    [Header("Reward")]
    [SerializeField]
    private Text m_RewardText = null;

    [SerializeField]
    private DKCButton m_investButton = null;

    [SerializeField]
    private Text m_investText = null;

    [Header("Artifact View")]
    [SerializeField]
    private ArtifactItemView m_artifactView = null;

    [SerializeField]
    private Text m_conjureCost = null;

    [SerializeField]
    private SmartText[] m_conjureButtonCosts = null;

    [SerializeField]
    private Button m_conjureRelicButton = null;

    [SerializeField]
    private DKCButton m_conjureRelicDKCButton = null;

    [SerializeField]
    private GameObject m_conjureItem = null;

    [Header("New Conjureee")]
    [SerializeField]
    private ArtifactItemView m_newConjureView = null;

    [Header("Animation")]
    [SerializeField]
    private Animator m_prestigeAnimator = null;
    [SerializeField]
    private Text m_checkAmountText = null;
    [SerializeField]
    private Text m_checkDupeAmountText = null;
    [SerializeField]
    private SmartText m_contractReceiveAmountText = null;
    [SerializeField]
    private LocaliseText m_contractTitleText = null;


    [SerializeField]
    private PrestigeSequenceLoader m_prestigeSequenceLoader = null;
    [SerializeField]
    private Transform m_scribbles = null;

    [Header("Unsubbed Value Texts")]
    [SerializeField]
    private GameObject m_unsubbedTexts = null;
    [SerializeField]
    private SmartText m_upgradesAmountText = null;
    [SerializeField]
    private SmartText m_auditAmountText = null;
    [SerializeField]
    private SmartText m_raidsAmountText = null;
    
    [Header("Subbed Value Texts")]
    [SerializeField]
    private GameObject m_subbedTexts = null;
    [SerializeField]
    private SmartText m_subbedUpgradesAmountText = null;
    [SerializeField]
    private SmartText m_subbedAuditAmountText = null;
    [SerializeField]
    private SmartText m_subbedRaidsAmountText = null;
    [SerializeField]
    private SmartText m_investmentAmountText = null;
    [SerializeField]
    private Text m_investmentTitle = null;


    /// <summary>
    /// Holds the source returned when ConfirmPrestige starts the prestige sound, so OnClicked can
    /// seek it when the player skips ahead. It stays null until a prestige is confirmed.
    /// </summary>
    private AudioSource m_sequenceAudioSource = null;
    /// <summary>
    /// The last NUF step recorded by NUFDefaultReached. It is cleared at the start of each prestige
    /// and compared by IsInNufAnimState.
    /// </summary>
    private string m_nufSequenceStep = string.Empty;

    private State m_prestigeMenuState = State.Entry;

    public State CurrentState
    {
        get { return m_prestigeMenuState; }
    }

    /// <summary>
    /// A pool of rows: it only grows, and Populate reuses its rows each time.
    /// </summary>
    private List<ArtifactSelectItem> m_items = new List<ArtifactSelectItem>();

	/// <summary>
	/// Subscribing here and unsubscribing in OnDisable means currency changes refresh the menu only
	/// while it is enabled.
	/// </summary>
	private void OnEnable()
    {
        SingletonInstance<Profile>.Instance.GetWallet(Currency.PrestigeCurrency).OnCurrencyChanged += Populate;
    }

    private void OnDisable()
    {
        SingletonInstance<Profile>.Instance.GetWallet(Currency.PrestigeCurrency).OnCurrencyChanged -= Populate;
    }

    private void Start()
    {
        // This must run before NextPrestigeIsFirstNuf is cleared below, because it reads the flag
        // to choose which sequence to load.
        InitializePrestigeSetup();
        m_prestigeAnimator.SetBool("FirstNUF", NextPrestigeIsFirstNuf);
        NextPrestigeIsFirstNuf = false;
        m_prestigeAnimator.SetTrigger("SceneShown");
        SetState(State.Entry);
        // CloseArtifactInfo clears the RelicInfo bool and calls Populate itself.
        CloseArtifactInfo();
        Populate();

        // Prestige menu investment CTA analytic
        bool isIAPAreaAvailable = ManagerCollection.Get<GameAreaManager>().GetArea(GameAreas.IAPStore).IsAvailable;
        InvestorManager investorManager = ManagerCollection.Get<InvestorManager>();
        // The impression is sent only for non-investors while the IAP store area is available.
        // These are the same conditions under which Populate shows the invest button in its CTA
        // state.
        if (!investorManager.IsInvestor && isIAPAreaAvailable)
            CTAAnalyticGenerator.SendSubscriptionEvent("Prestige [Get Now]", CTAAnalyticGenerator.CountType.Impression);
    }

    private void InitializePrestigeSetup()
    {
        if(NextPrestigeIsFirstNuf)
        {
            // The first-time prestige always loads Fire_1. Every other prestige passes Unknown to
            // the loader.
            m_prestigeSequenceLoader.Load(PrestigeType.Fire_1);
        }
        else
        {
            m_prestigeSequenceLoader.Load(PrestigeType.Unknown);
        }

        // Rebind resets the animator before its controller is replaced with the loaded sequence's
        // override.
        m_prestigeAnimator.Rebind();
        m_prestigeAnimator.runtimeAnimatorController = m_prestigeSequenceLoader.CurrentPrestige.AnimationOverride;

        if(m_prestigeSequenceLoader.CurrentPrestige != null)
            m_contractTitleText.SetKey(m_prestigeSequenceLoader.CurrentPrestige.ScrollTextID);
    }

    private void SetState(State state)
    {
        m_prestigeMenuState = state;
    }

    public void HideBackButton()
    {
        m_cancelButton.gameObject.SetActive(false);
    }

    public bool IsInNufAnimState(string state)
    {
        return state == m_nufSequenceStep;
    }

    private void Populate()
    {
        RefreshPrestigeTexts();
        RefreshConjureState();

        List<Artifact> owned = ManagerCollection.Get<ArtifactManager>().OwnedArtifacts;

        // Adds rows until there is at least one per owned artifact. Rows are never destroyed.
        while (owned.Count > m_items.Count)
        {
            var item = GameObject.Instantiate(m_itemTemplate);
            // SetParent keeps the world position by default, so local position and scale are reset
            // afterwards to lay the row out under the container.
            item.transform.SetParent(m_container);
            item.transform.localPosition = Vector3.zero;
            item.transform.localScale = Vector3.one;

            m_items.Add(item);
        }

        // Row i is reinitialised with owned[i] on each call, so the rows follow the order of the
        // owned list.
        for (int i = 0; i < owned.Count; i++)
        {
            var item = m_items[i];
            item.Initialise(this, owned[i]);
            item.Refresh();
        }

        // Show investment button and label if IAP area is available
        bool isIAPAreaAvailable = ManagerCollection.Get<GameAreaManager>().GetArea(GameAreas.IAPStore).IsAvailable;
        m_investButton.SetVisible(isIAPAreaAvailable);
        m_investText.SetVisible(isIAPAreaAvailable);

        // Handle invest button text and state
        InvestorManager investorManager = ManagerCollection.Get<InvestorManager>();
        // Investors get a Normal button and the subscribed text; everyone else gets the CTA state.
        // Both texts receive the bonus, for example "20%".
        if (investorManager.IsInvestor)
        {
            m_investButton.SetState(DKCButton.ButtonStates.Normal);
            m_investText.text = Localisation.Instance.TranslateWithParameter("SUBSCRIPTION_CARROT_PRESTIGE_SUBSCRIBED", INVEST_BONUS_PERCENT.ToString() + "%");
        }
        else
        {
            m_investButton.SetState(DKCButton.ButtonStates.CTA);
            m_investText.text = Localisation.Instance.TranslateWithParameter("SUBSCRIPTION_CARROT_PRESTIGE", INVEST_BONUS_PERCENT.ToString() + "%");
        }
    }

    /// <summary>
    /// The conjure section is shown only while at least one artifact is unowned. The cost is
    /// formatted once and pushed to the cost text and to every button label.
    /// </summary>
    public void RefreshConjureState()
    {
        List<Artifact> unowned = ManagerCollection.Get<ArtifactManager>().NotOwnedArtifacts;

        if(unowned.Count > 0)
        {
            int cost = ManagerCollection.Get<ArtifactManager>().NextArtifactCost;
            string costStr = NumberFormatterExtensions.CurrencyToString(cost);

            m_conjureCost.SetText(costStr);

            for (int i = 0; i < m_conjureButtonCosts.Length; i++)
            {
                m_conjureButtonCosts[i].SetLocalisedTextParams(costStr);
            }

            if (m_conjureRelicDKCButton != null)
            {
                // The button is enabled only when the prestige wallet can afford NextArtifactCost.
                // OpenConjure repeats this check when the conjure view opens.
                if (SingletonInstance<Profile>.Instance.GetWallet(Currency.PrestigeCurrency).CanAfford(cost))
                {
                    m_conjureRelicDKCButton.SetState(DKCButton.ButtonStates.Normal);
                }
                else
                {
                    m_conjureRelicDKCButton.SetState(DKCButton.ButtonStates.Disabled);
                }
            }

            m_conjureItem.SetActive(true);
        }
        else
        {
            m_conjureItem.SetActive(false);
        }
    }

    public void RefreshPrestigeTexts()
    {
        m_currencyText.SetText(SingletonInstance<Profile>.Instance.GetWallet(Currency.PrestigeCurrency).Value.GetNumberComponents().Full);

        PrestigeManager prestigeManager = ManagerCollection.Get<PrestigeManager>();

        // The reward is split into audits, upgrades, raids and a spell bonus. Total feeds the main
        // reward text, both check texts and the contract text.
        PrestigeManager.PrestigeReward reward = prestigeManager.GetCurrentPrestigeReward();
        string rewardString = reward.Total.GetNumberComponents().Full;

        string stringAudits = reward.Audits.GetNumberComponents().Full;
        string stringUpgrades = reward.Upgrades.GetNumberComponents().Full;
        string stringRaids = reward.Raids.GetNumberComponents().Full;
        string stringSpellBonus = reward.SpellBonus.GetNumberComponents().Full;

        m_RewardText.SetText(rewardString);
        m_checkAmountText.SetText(rewardString);
        m_checkDupeAmountText.SetText(rewardString);

        // Puts the prestige image tag before the total: a total string X becomes "<img=prestige/>
        // X".
        m_contractReceiveAmountText.SetText(System.String.Format("{0} {1}", "<img=prestige/>", rewardString));

        // FirstNUF is read back from the animator because Start has already cleared the static
        // flag by the time Populate runs.
        bool isFirstNuf = m_prestigeAnimator.GetBool("FirstNUF");

        // Scribbles are available only for first prestige
        m_scribbles.SetVisible(isFirstNuf);

        // Toggle between subscription and non-subscription rewards only if it's not the first prestige time
        InvestorManager investorManager = ManagerCollection.Get<InvestorManager>();
        // On the first prestige neither breakdown is shown. Otherwise exactly one of the
        // subscribed or unsubscribed groups is active.
        m_subbedTexts.SetActive(investorManager.IsInvestor && !isFirstNuf);
        m_unsubbedTexts.SetActive(!investorManager.IsInvestor && !isFirstNuf);

        if (investorManager.IsInvestor)
        {
            m_subbedUpgradesAmountText.SetText("+ {0}", stringUpgrades);
            m_subbedAuditAmountText.SetText("+ {0}", stringAudits);
            m_subbedRaidsAmountText.SetText("+ {0}", stringRaids);
            m_investmentAmountText.SetText("+ {0}", stringSpellBonus);
            m_investmentTitle.SetText(Localisation.Instance.TranslateWithParameter("STORE_IAP_NAME_SUBSCRIPTION") + " (+"+ INVEST_BONUS_PERCENT + "%)");
        }
        else
        {
            m_upgradesAmountText.SetText("+ {0}", stringUpgrades);
            m_auditAmountText.SetText("+ {0}", stringAudits);
            m_raidsAmountText.SetText("+ {0}", stringRaids);
        }

        // Prestige is allowed only when the total reward is at least 1, unless the manager's debug
        // override is set. For example, a total of 0.4 disables the button.
        if (reward.Total >= 1.0 || prestigeManager.DEBUG_AlwaysAllowPrestige)
        {
            m_prestigeButton.SetState(DKCButton.ButtonStates.Normal);
        }
        else
        {
            m_prestigeButton.SetState(DKCButton.ButtonStates.Disabled);
        }
    }

    public void PlayRelicLevelUp()
    {
        m_prestigeAnimator.SetTrigger("RelicLevelUp");
    }

    #region Button Callbacks

    /// <summary>
    /// Does nothing unless the state is Start, so extra taps while the scroll opens don't start a
    /// second sequence.
    /// </summary>
    public void Prestige()
    {
        if (m_prestigeMenuState != State.Start) return;
        StartCoroutine(PrestigeCoroutine());
    }

    /// <summary>
    /// All the work happens before the single yield, so the state becomes PrestigePending in the
    /// same frame as the tap.
    /// </summary>
    private IEnumerator PrestigeCoroutine()
    {
        m_cancelButton.gameObject.SetActive(true);
        m_nufSequenceStep = string.Empty;
        m_prestigeAnimator.SetBool("PrestigeStart", true);
        ManagerCollection.Get<SceneTransitionManager>().ToggleUI(SceneTransitionManager.UIState.ShowNoBars);
        ManagerCollection.Get<SoundManager>().PlaySoundType(SFXAudioKey.Prestige_ScrollPopUp);
        SetState(State.PrestigePending);
        yield return null;
    }

    public void OnScrollShown()
    {
        SetState(State.Confirm);
    }

    public void ConfirmPrestige()
    {
        // Accepted in PrestigePending as well as Confirm, so confirming before OnScrollShown fires
        // still goes through.
        if (m_prestigeMenuState != State.PrestigePending && m_prestigeMenuState != State.Confirm) return;

        // The prestige itself runs first. The remaining steps only set up the animation, UI bars,
        // sound and music for the sequence.
        ManagerCollection.Get<PrestigeManager>().Prestige();
        SingletonInstance<EnvironmentManager>.Instance.JumpToRoom(-1);
        m_prestigeAnimator.ResetTrigger("On_Clicked");
        m_prestigeAnimator.SetBool("PrestigeConfirm", true);
        bool skipAnim = false;
        m_prestigeAnimator.SetBool("SkipAnim", skipAnim);
        ManagerCollection.Get<SceneTransitionManager>().ToggleUI(SceneTransitionManager.UIState.ShowNoBars);
        if (!skipAnim)
        {
            // The returned source is kept so OnClicked can move its playback time when the player
            // skips ahead.
            m_sequenceAudioSource = ManagerCollection.Get<SoundManager>().PlaySoundType(m_prestigeSequenceLoader.CurrentPrestige.PrestigeSound);
            ManagerCollection.Get<MusicManager>().Pause(MusicManager.PauseType.Prestige);
        }
        SetState(State.Running);
    }

    public void CancelPrestige()
    {
        // Uses the same guard as ConfirmPrestige. Cancelling sets the animator's Back bool,
        // restores the prestige popup UI state and returns to Start.
        if (m_prestigeMenuState != State.PrestigePending && m_prestigeMenuState != State.Confirm) return;
        m_prestigeAnimator.SetBool("Back", true);
        ManagerCollection.Get<SceneTransitionManager>().SetUIState(PopupType.Prestige);
        SetState(State.Start);
    }

    /// <summary>
    /// When the animation finishes, the state returns to Start rather than Completed, and the UI is
    /// toggled back to the prestige popup's UI state.
    /// </summary>
    public void PrestigeAnimationFinished()
    {
        ManagerCollection.Get<SceneTransitionManager>().ToggleUI(ManagerCollection.Get<SceneTransitionManager>().PopupUIState(PopupType.Prestige));
        SetState(State.Start);
    }

    public void EntryAnimationFinished()
    {
        ManagerCollection.Get<SoundManager>().PlaySoundType(SFXAudioKey.UI_Generic_PopupOpen);
        SetState(State.Start);
    }

    /// <summary>
    /// Completed is set only here. This is also where the music paused in ConfirmPrestige resumes
    /// and the end song starts.
    /// </summary>
    public void PrestigeSequenceAnimationFinished()
    {
        SetState(State.Completed);
        ManagerCollection.Get<SoundManager>().PlaySoundType(SFXAudioKey.Prestige_CheckSlam);
        ManagerCollection.Get<MusicManager>().UnPause(MusicManager.PauseType.Prestige);
        ManagerCollection.Get<MusicManager>().PlayMusic(MusicKey.PrestigeEndSong, 0f, MusicKey.NotPlaying);
    }

    /// <summary>
    /// There is no state guard, so opening the conjure view works from any state. Affordability is
    /// checked again because the wallet may have changed since the last refresh.
    /// </summary>
    public void OpenConjure()
    {
        SetState(State.ConjureRelicOpening);
        m_prestigeAnimator.SetBool("ConjurePopup", true);

        if (m_conjureRelicDKCButton != null)
        {
            int cost = ManagerCollection.Get<ArtifactManager>().NextArtifactCost;
            if (SingletonInstance<Profile>.Instance.GetWallet(Currency.PrestigeCurrency).CanAfford(cost))
            {
                m_conjureRelicDKCButton.SetState(DKCButton.ButtonStates.Normal);
            }
            else
            {
                m_conjureRelicDKCButton.SetState(DKCButton.ButtonStates.Disabled);
            }
        }
    }

    public void CloseConjure()
    {
        SetState(State.Start);
        m_prestigeAnimator.SetBool("ConjurePopup", false);
        ManagerCollection.Get<SoundManager>().PlaySoundType(SFXAudioKey.UI_Button_Conjure);
    }

    public void OnConjureShown()
    {
        SetState(State.ConjureRelicOpened);
    }

    /// <summary>
    /// The conjured popup, the animator change and the confirm sound happen only when the purchase
    /// succeeds. On failure the conjure view stays open.
    /// </summary>
    public void OpenConjureNewArtifact()
    {
        bool success = BuyArtifact();

        if(success)
        {
            ManagerCollection.Get<SceneTransitionManager>().ShowPopup(PopupType.ArtifactConjured);
            m_prestigeAnimator.SetBool("ConjurePopup", false);
            ManagerCollection.Get<SoundManager>().PlaySoundType(SFXAudioKey.UI_Button_ConjureConfirm);
        }
    }

    public void CloseArtifactInfo()
    {
        m_prestigeAnimator.SetBool("RelicInfo", false);
        Populate();
    }

    public void OpenArtifactInfo(Artifact artifact)
    {
        m_artifactView.Initialize(artifact);
        m_prestigeAnimator.SetBool("RelicInfo", true);
    }

    public void StartPayout()
    {
        ManagerCollection.Get<SoundManager>().PlaySoundType(SFXAudioKey.Prestige_InsurancePayout);
    }


    #endregion

    #region Artifacts

    /// <summary>
    /// Populate runs even when the purchase fails. A non-null artifact from PurchaseNewArtifact is
    /// what counts as success.
    /// </summary>
    private bool BuyArtifact()
    {
        Artifact purchasedArtifact = ManagerCollection.Get<ArtifactManager>().PurchaseNewArtifact();
        Populate();
        return purchasedArtifact != null;
    }

    #endregion

    /// <summary>
    /// Records the NUF step and resumes the paused music. The state returns to Start unless it is
    /// currently Confirm.
    /// </summary>
    public void NUFDefaultReached()
    {
        m_nufSequenceStep = "NUFDefault";
        if(m_prestigeMenuState != State.Confirm)
            SetState(State.Start);
        ManagerCollection.Get<MusicManager>().UnPause(MusicManager.PauseType.Prestige);
    }

    /// <summary>
    /// Checks in a fixed order: skip ahead while Running, swallow back while PrestigePending,
    /// cancel at Confirm, then close the conjure view, then close artifact info. Returning false
    /// means this menu did not handle back. While Running, true is returned even when OnClicked
    /// skips nothing.
    /// </summary>
    public override bool BackPressed()
    {
        if(m_prestigeMenuState == State.Running)
        {
            OnClicked();
            return true;
        }
        if(m_prestigeMenuState == State.PrestigePending)
        {
            return true;
        }
        if (m_prestigeMenuState == State.Confirm)
        {
            CancelPrestige();
            return true;
        }
        if(m_prestigeAnimator.GetBool("ConjurePopup"))
        {
            CloseConjure();
            return true;
        }
        if (m_prestigeAnimator.GetBool("RelicInfo"))
        {
            CloseArtifactInfo();
            return true;
        }

        return false;
    }

    public override void OnPopupFocused()
    {
        bool overrideToggle = OnPopupFocusedNufOverride();
        if (overrideToggle)
            return;

        // While a prestige is pending or running the bars stay hidden. Otherwise the prestige
        // popup's own UI state is restored.
        if (m_prestigeMenuState == State.PrestigePending || m_prestigeMenuState == State.Running)
            ManagerCollection.Get<SceneTransitionManager>().ToggleUI(SceneTransitionManager.UIState.ShowNoBars);
        else
            ManagerCollection.Get<SceneTransitionManager>().ToggleUI(ManagerCollection.Get<SceneTransitionManager>().PopupUIState(PopupType.Prestige));
    }

    // Returns true if this has been done
    private bool OnPopupFocusedNufOverride()
    {
        // Both tutorial checks run. APP_START always hides the bars, while BOSSROOM_ENTER hides
        // them only while a prestige is pending, confirming or running.
        bool OverrideToggle = false;
        Tutorial tut = ManagerCollection.Get<TutorialManager>().ActiveTutorial; 

        if (tut != null)
        {
            bool isTutAppStart = tut.TutorialId == "APP_START";
            if (isTutAppStart)
            {
                ManagerCollection.Get<SceneTransitionManager>().ToggleUI(SceneTransitionManager.UIState.ShowNoBars);
                OverrideToggle = true;
            }

            bool isTutEnteringRoom = tut.TutorialId == "BOSSROOM_ENTER";
            if (isTutEnteringRoom)
            {
                if (m_prestigeMenuState == State.PrestigePending || m_prestigeMenuState == State.Confirm || m_prestigeMenuState == State.Running)
                {
                    ManagerCollection.Get<SceneTransitionManager>().ToggleUI(SceneTransitionManager.UIState.ShowNoBars);
                    OverrideToggle = true;
                }
            }
        }

        return OverrideToggle;
    }

    public void OnClicked()
    {
        // Skipping is disabled during the first-time sequence.
        if(m_prestigeMenuState == State.Running && !m_prestigeAnimator.GetBool("FirstNUF"))
        {
            PrestigeVisualDefinition prestigeDef = m_prestigeSequenceLoader.CurrentPrestige;
            float maxFrames = prestigeDef.MaxFrames;
            // A non-positive MaxFrames can't turn frames into normalized time, so skipping is
            // refused whenever there are skip points.
            if(maxFrames <= 0 && prestigeDef.SkipTimeFrames.Count > 0)
            {
                Debug.LogError("MaxFrames needs to be positive");
                return;
            }

            // The layer 0 time is converted to frames. For example, normalizedTime 0.5 with
            // MaxFrames 400 gives frame 200.
            AnimatorStateInfo curStateInfo = m_prestigeAnimator.GetCurrentAnimatorStateInfo(0);

            float currentTime = curStateInfo.normalizedTime * maxFrames;

            // Jumps to the first listed skip frame that lies after the current frame. At frame 200
            // with skips {150, 300, 500}, it plays from 300/400 = 0.75.
            for(int i = 0; i < prestigeDef.SkipTimeFrames.Count; i++)
            {
                float skipTimeFrame = prestigeDef.SkipTimeFrames[i];

                if(currentTime < skipTimeFrame)
                {
                    float newTime = skipTimeFrame / prestigeDef.MaxFrames;

                    m_prestigeAnimator.Play(curStateInfo.fullPathHash, 0, newTime);

                    if (m_sequenceAudioSource != null)
                    {
                        // The audio is mapped over MaxFrames plus PRESTIGE02_MAXFRAMES. With
                        // MaxFrames 400 and a skip at 300, (300+203)/(400+203) ≈ 0.834 of the
                        // clip, and Min keeps the time within the clip length.
                        float newChecktime = (skipTimeFrame + PRESTIGE02_MAXFRAMES) / (prestigeDef.MaxFrames + PRESTIGE02_MAXFRAMES);
                        float duration = m_sequenceAudioSource.clip.length;
                        m_sequenceAudioSource.Stop();
                        m_sequenceAudioSource.time = Mathf.Min(duration, newChecktime * duration);
                        m_sequenceAudioSource.Play();
                    }
                    break;
                }
            }
        }
    }

    public void GoToStore()
    {
        InvestorManager investorManager = ManagerCollection.Get<InvestorManager>();

        // Non-investors send a conversion event and open the store through the impression-tracking
        // path. Investors open it directly. Both coroutines run on the SceneTransitionManager
        // rather than on this menu, which closes right after.
        ManagerCollection.Get<PurchaseManager>().SetQueueScoreState(PurchaseManager.StorePosition.Investment);

        if (!investorManager.IsInvestor)
        {
            CTAAnalyticGenerator.SendSubscriptionEvent("Prestige [Get Now]", CTAAnalyticGenerator.CountType.Conversion);
            // Enter store with impression
            ManagerCollection.Get<SceneTransitionManager>().StartCoroutine(StorePopup.ShowCoroutineWithImpression("Prestige [Buy Now]", CTAAnalyticGenerator.CTACategory.Subscription, null));
        }
        else
        {
            ManagerCollection.Get<SceneTransitionManager>().StartCoroutine(StorePopup.ShowCoroutine());
        }

        Close();
    }
}
