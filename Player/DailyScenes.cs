// The daily-habit scenes, as their scene files hold them: the daily login calendar popup (its seven day items) and
// the bottom bar's calendar button with its badge; the courier popup's spell menu (each choice's button looks) and the
// courier's burst animation, which goes on to its idle state once played as the controller asset does; the wheel
// popup's animated wheel, its state looks and the pay-to-spin cost texts.
using System.Collections.Generic;
using MelriLor.Localisation;
using UnityEngine;
using UnityEngine.UI;
using static Player.GameScene;

namespace Player
{
    public static class DailyScenes
    {
        private const int CalendarDays = 7;

        // The courier's burst animations (a trigger each), after which its controller rests in the burst idle state
        private static readonly string[] s_courierBursts = { "Coins", "Gems", "IVI" };
        private const string CourierBurstIdle = "CourierPresentBurstIdle";
        private const float BurstLength = 1f;

        public static void BuildPopup(Popup popup)
        {
            if (popup is DailyLoginPopup)
            {
                BuildDailyLogin(popup.gameObject);
            }
            else if (popup is CourierPopup courier)
            {
                BuildCourier(courier);
            }
            else if (popup is SuperChargerPopup wheel)
            {
                BuildSuperCharger(wheel);
            }
        }

        #region Daily login

        private static void BuildDailyLogin(GameObject root)
        {
            Localised(Label(root, "Title"), "DAILY_LOGIN_TITLE");
            DailyLoginScreen screen = Engine.AddChild(root, "DailyLoginScreen", typeof(DailyLoginScreen)).GetComponent<DailyLoginScreen>();
            var items = new List<DailyLoginItem>();
            for (int day = 0; day < CalendarDays; day++)
            {
                items.Add(DayItem(screen.gameObject, day));
            }
            Set(screen, "m_items", items);
        }

        // A day of the calendar: its number, its reward (rarity and type, or gems on the last day) and one of three
        // looks: the claim button, the time to the next claim, or claimed.
        private static DailyLoginItem DayItem(GameObject parent, int day)
        {
            DailyLoginItem item = Engine.AddChild(parent, "Day" + (day + 1), typeof(DailyLoginItem)).GetComponent<DailyLoginItem>();
            GameObject go = item.gameObject;
            Text dayNumber = Localised(Label(go, "DayNumber"), "DAILY_LOGIN_DAY");
            dayNumber.transform.SetAsFirstSibling();
            DestroyFilled(item, "m_dayNumberLocalise");
            DestroyFilled(item, "m_dayNumberText");
            Set(item, "m_dayNumberLocalise", dayNumber.GetComponent<LocaliseText>());
            Set(item, "m_dayNumberText", dayNumber);
            Rename(Get<Image>(item, "m_backgroundImage"), "Background");
            Rename(Get<Image>(item, "m_rewardImage"), "RewardImage");
            Rename(Get<Text>(item, "m_gemsText"), "Gems");

            // The chest's contents: the collectables' count, rarity and type, or the gems or keys it holds
            CollectionRarityPopulator reward = Rename(Get<CollectionRarityPopulator>(item, "m_rarityPopulater"), "Reward");
            GameObject collectable = Rename(Get<GameObject>(reward, "m_collectableContainer"), "Collectable");
            Rename(Get<Text>(reward, "m_countLabel"), "RewardCount").transform.SetParent(collectable.transform, false);
            Text type = Rename(Get<Text>(reward, "m_typeText"), "Type");
            type.transform.SetParent(collectable.transform, false);
            DestroyFilled(reward, "m_typeLocalise");
            // No translation: the key is its own format ("Rare Monster")
            Set(reward, "m_typeLocalise", Localised(type, "{0} {1}").GetComponent<LocaliseText>());
            Rename(Get<Text>(reward, "m_premiumText"), "RewardGems");
            Rename(Get<Text>(reward, "m_keyText"), "RewardKeys");

            // The claim button (wired to DailyLoginItem.ClaimButtonPressed), the timer and the claimed mark
            GameObject ready = Rename(Get<GameObject>(item, "m_readyToClaimContainer"), "ReadyToClaim");
            Localised(Label(WiredButton.Wire(Engine.AddChild(ready, "ClaimButton", typeof(Button)), item, "ClaimButtonPressed"), "Label"), "DAILY_LOGIN_CLAIM");
            GameObject timer = Rename(Get<GameObject>(item, "m_timerContainer"), "Timer");
            LocaliseText timerText = Get<LocaliseText>(item, "m_timerText");
            Rename(timerText, "TimeToNext").transform.SetParent(timer.transform, false);
            Set(timerText, "m_key", "DAILY_LOGIN_NEXT_IN");
            GameObject claimed = Rename(Get<GameObject>(item, "m_claimedContainer"), "Claimed");
            Localised(Label(claimed, "Label"), "DAILY_LOGIN_CLAIMED");
            ready.SetActive(false);
            timer.SetActive(false);
            claimed.SetActive(false);
            // The last day's look shows its gems, the others their chest's contents
            (day == CalendarDays - 1 ? reward.gameObject : Get<Text>(item, "m_gemsText").gameObject).SetActive(false);
            return item;
        }

        // The bottom bar's calendar button, hidden until the tutorial opens the area, and its badge ("!" when a day's
        // reward can be claimed)
        public static void SetUpBottomBar(BottomBar bottomBar, GameObject content)
        {
            GameObject button = Rename(WiredButton.Wire(Get<GameObject>(bottomBar, "m_dailyLoginButton"), bottomBar, "OnDailyLoginClicked"), "DailyLoginButton");
            button.transform.SetParent(content.transform, false);
            BadgeUI badge = SettingsScenes.Badge(button, "Badge", GameAreas.DailyLogin).GetComponent<BadgeUI>();
            Label(Get<Badge>(badge, "m_exclaimBadge").gameObject, "Exclamation").text = "!";
            button.SetActive(false);
        }

        private static Text Localised(Text text, string key)
        {
            Set(text.gameObject.AddComponent<LocaliseText>(), "m_key", key);
            return text;
        }

        #endregion

        #region Couriers

        // The choices' buttons: a look each for watching a video, paying gems or a free choice
        private static void BuildCourier(CourierPopup popup)
        {
            CourierSpellMenu menu = Get<CourierSpellMenu>(popup, "m_spellMenu");
            Set(menu, "m_leftGroup", ButtonGroup(Get<Component>(menu, "m_leftButton").gameObject));
            Set(menu, "m_rightGroup", ButtonGroup(Get<Component>(menu, "m_rightButton").gameObject));
            foreach (string suffix in new[] { string.Empty, "Pressed" })
            {
                GameObject layout = Get<GameObject>(menu, "m_timerLayout" + suffix);
                Get<Text>(menu, "m_timerText" + suffix).transform.SetParent(layout.transform, false);
            }
        }

        private static CourierSpellMenu.SpellButtonGroup ButtonGroup(GameObject button)
        {
            return new CourierSpellMenu.SpellButtonGroup
            {
                IVIButton = Engine.AddChild(button, "IVIButton"),
                GemsButton = Engine.AddChild(button, "GemsButton"),
                FreeButton = Engine.AddChild(button, "FreeButton")
            };
        }

        // The dungeon's courier area: couriers come in at the sides, walk between the patrol points, drop their box to
        // the floor and, once tapped or their time is up, fly off out of the visible area (a room's 640 by 420)
        public static void SetUpPresent(EnvironmentPresent present)
        {
            foreach ((string field, float x, float y) in new[] { ("m_leftSpawn", -360f, 0f), ("m_rightSpawn", 360f, 0f), ("m_leftPatrol", -250f, 0f),
                ("m_rightPatrol", 250f, 0f), ("m_leftFloor", -250f, -150f), ("m_rightFloor", 250f, -150f) })
            {
                Get<Transform>(present, field).localPosition = new Vector3(x, y, 0f);
            }
            Set(Get<CharacterBounds>(present, "m_visualBounds"), "m_size", new Vector3(640f, 420f, 1000f));
        }

        // A courier's prefab: its body, where a tap takes it (an eighth of a room wide), and its burst animation, which
        // plays for its clip's second, then rests in the burst idle state
        public static BasePresent SetUpCourier(BasePresent courier)
        {
            Set(courier.CharacterBounds, "m_size", new Vector3(80f, 100f, 10f));
            Animator burst = Get<Animator>(courier, "m_burstAnimation");
            foreach (string trigger in s_courierBursts)
            {
                var next = ScriptableObject.CreateInstance<NextStateBehaviour>();
                next.NextState = CourierBurstIdle;
                Engine.AddStateBehaviour(burst, trigger, next, BurstLength);
            }
            return courier;
        }

        #endregion

        #region Wheel

        private static void BuildSuperCharger(SuperChargerPopup popup)
        {
            GameObject root = popup.gameObject;
            // The wheel spins by its own animator's triggers (SpinWheel, Tick, StopWheel, the glows)
            Get<IVIWheelAnimationController>(popup, "m_wheelAnimationController").gameObject.AddComponent<Animator>();

            // One look per state of the popup, shown one at a time; the pay buttons show the gem cost
            var states = new SuperChargerPopup.SuperChargerStates();
            foreach (System.Reflection.FieldInfo field in typeof(SuperChargerPopup.SuperChargerStates).GetFields())
            {
                GameObject state = Engine.AddChild(root, field.Name);
                state.SetActive(false);
                field.SetValue(states, state);
            }
            Set(popup, "m_states", states);
            Set(popup, "m_payToSpinCostText", new[] { Label(states.PayToSpinButton, "PayToSpinCost") });
            Set(popup, "m_payToRespinCostText", new[] { Label(states.PayToRespinButton, "PayToRespinCost") });

            // Each multiplier's text inside its look, and the time left inside the active multiplier's info, which the popup hides
            foreach (string multiplier in new[] { "m_2xMultipler", "m_3xMultipler", "m_4xMultipler" })
            {
                Get<Text>(popup, multiplier + "Text").transform.SetParent(Get<GameObject>(popup, multiplier).transform, false);
            }
            Get<Text>(popup, "m_multiplerTimerInfo").transform.SetParent(Get<GameObject>(popup, "m_multiplerInfoActive").transform, false);
        }

        #endregion
    }

    // The transition a controller asset makes once a state's clip has played: on to the next state.
    public sealed class NextStateBehaviour : StateMachineBehaviour
    {
        public string NextState;

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            animator.Play(NextState);
        }
    }
}
