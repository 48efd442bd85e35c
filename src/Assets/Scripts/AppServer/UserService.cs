/*
 * Talks to the app server's user endpoints: it logs in, sends the player's dungeon and defence
 * state, and uploads profile data. Each coroutine builds a POST Request, wraps it in an async
 * operation that parses the response, sends it through the request manager and waits. Login and
 * UpdateUserState then replace the cached user and the logged-in flag from the parsed result, so a
 * failed call leaves IsLoggedIn false.
 */
using Clicker.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AppServer
{
    public sealed class UserService : OnlineService
    {
        bool m_isLoggedIn;
        OnlineServiceUser m_user;
        /// <summary>
        /// Chest result from the most recent Login; UpdateUserState leaves it unchanged.
        /// </summary>
        EventService.OpenChestResult m_attackChestStatusOnLogin;

        public UserService()
        {
        }

        public bool IsLoggedIn
        {
            get
            {
                return m_isLoggedIn;
            }
        }

        public OnlineServiceUser User
        {
            get
            {
                return m_user;
            }
        }

        public EventService.OpenChestResult AttackChestStatusOnLogin
        {
            get
            {
                return m_attackChestStatusOnLogin;
            }
        }

        /// <summary>
        /// Pairs the parsed user with the chest result from the same login response.
        /// </summary>
        public struct LoginResult
        {
            public OnlineServiceUser User;
            public EventService.OpenChestResult AttackChestStatus;
        }

        /// <summary>
        /// On a failed request both fields keep their default values, so Login stores no user and
        /// sets IsLoggedIn to false.
        /// </summary>
        private static LoginResult ParseLoginResult(Request request)
        {
            LoginResult loginResult = new LoginResult();
            if (request.IsSuccessful)
            {
                loginResult.User = ParseUserStateResult(request);
                loginResult.AttackChestStatus = EventService.ParseOpenChestResult(request);
            }
            return loginResult;
        }

        /// <summary>
        /// Expects the response to contain a "user" object; returns null for failed requests.
        /// </summary>
        private static OnlineServiceUser ParseUserStateResult(Request request)
        {
            OnlineServiceUser dkcServerUser = null;
            if (request.IsSuccessful)
            {
                IDictionary<string, object> dataDict = request.ResponseData["user"] as IDictionary<string, object>;
                dkcServerUser = OnlineServiceUser.Parse(dataDict);
            }
            return dkcServerUser;
        }

        /// <summary>
        /// Coroutine. The alias is sent only when a current user exists, but the request is built
        /// with that user either way. After the wait, the store manager processes the same request
        /// whether or not login succeeded.
        /// </summary>
        public IEnumerator Login()
        {
            Request request = new Request("/2/user/login", m_userService.CurrentUser, Request.Type.POST);
            if (m_userService.CurrentUser != null)
            {
                request.SetArgument("alias", m_userService.CurrentUser.Alias);
            }
            request.SetArgument("ts", DKCTime.UtcNowTimestamp);

            AsyncOperation<LoginResult> operation = new AsyncOperation<LoginResult>(m_requestManager, request, ParseLoginResult);
            m_requestManager.SendRequest(request);
            yield return operation.Wait();
            m_user = operation.Data.User;
            m_isLoggedIn = operation.Data.User != null;
            m_attackChestStatusOnLogin = operation.Data.AttackChestStatus;
            DKCLog.Debug("Logged in to DKC server, got user: {0}", m_user);

            ManagerCollection.Get<FomoStoreManager>().ProcessStoreResponse(request);
        }

        /// <summary>
        /// Coroutine that sends the room levels, defence location, player level, defenders, traps,
        /// relics, power levels, alias and subscription flag in one POST. The current user must be
        /// non-null, since its Alias is read without a check. A failed update clears the cached
        /// user and sets IsLoggedIn to false.
        /// </summary>
        public IEnumerator UpdateUserState()
        {
            Request request = new Request("/2/user/update", m_userService.CurrentUser, Request.Type.POST);
            request.SetArgument("ts", DKCTime.UtcNowTimestamp);

            // Rooms and their upgrades.
            int[][] roomLevels;
            ManagerCollection.Get<CurrencyGeneratorManager>().SaveUserState(out roomLevels);
            request.SetArgument("loc", roomLevels);

            // PvP Defense Location.
            int defenseLocationIndex = EnvironmentManager.PvPDefenseLocationIndex;
            request.SetArgument("dloc", defenseLocationIndex);

            // Player Level
            int level = ManagerCollection.Get<PlayerLevel>().DetermineLevel();
            request.SetArgument("lvl", level);

            // Characters and their levels.
            var defManager = ManagerCollection.Get<DefenseSetupManager>();
			var defenseSetup = defManager.GetDefenseSetup(DefenseSetupType.OwnPvPDefense);
			List<Monster> assignedDefenders;
			defenseSetup.SaveCharactersForUserState(out assignedDefenders);
			request.SetArgument("mon", assignedDefenders);

            // Traps
            List<Trap> assignedTraps;
			defenseSetup.SaveTrapsForUserState(out assignedTraps);
			request.SetArgument("tra", assignedTraps);

			// Artifacts
			List<Relic> ownedRelics;
			ManagerCollection.Get<ArtifactManager>().SaveUserState(out ownedRelics);
			request.SetArgument("rel", ownedRelics);

			// Defense Power Level
			int defensePower = (int) PowerLevel.CalculateForSetup(DefenseSetupType.OwnPvPDefense, Character.Side.Defense);
			// Power values are cut down to int before they are sent.
			request.SetArgument("def_pow", defensePower);

            // Dungeon Power Level
            int dungeonPower = (int)PowerLevel.CalculateForDungeon();
            request.SetArgument("dun_pow", dungeonPower);

            // Alias
            string alias = m_userService.CurrentUser.Alias;
            request.SetArgument("alias", alias);

            // Investor determines whether the user is subscribed to daily offer deals in the store
            var investorManager = ManagerCollection.Get<InvestorManager>();
            bool isSubscriber = investorManager.IsInvestor;
            request.SetArgument("sub", isSubscriber);

            AsyncOperation<OnlineServiceUser> operation = new AsyncOperation<OnlineServiceUser>(m_requestManager, request, ParseUserStateResult);
            m_requestManager.SendRequest(request);
            yield return operation.Wait();
            m_user = operation.Data;
            m_isLoggedIn = operation.Data != null;
            DKCLog.Debug("Updated dungeon state, got user: {0}", m_user);
        }

        /// <summary>
        /// Sends the lost-profile payload to its own endpoint; the result is awaited but not
        /// inspected.
        /// </summary>
        public IEnumerator SubmitProfileDataAfterProfileLoss( string data )
        {
            // NOTE: This is an experimental function to see if the server can help
            // with providing data about what exactly was lost on the client to
            // give us insight into how profiles get lost.
            Request request = new Request( "/user/profile_loss", m_userService.CurrentUser, Request.Type.POST );
            request.SetArgument( "profile", data );

            BasicAsyncOperation operation = new BasicAsyncOperation( m_requestManager, request );
            m_requestManager.SendRequest( request );
            yield return operation.Wait();
        }
        /// <summary>
        /// Uploads the profile data and waits for completion; success or failure is not checked
        /// here.
        /// </summary>
        public IEnumerator SubmitProfileData(string data)
        {
            Request request = new Request("/user/profile", m_userService.CurrentUser, Request.Type.POST);
            request.SetArgument("profile", data);

            BasicAsyncOperation operation = new BasicAsyncOperation(m_requestManager, request);
            m_requestManager.SendRequest(request);
            yield return operation.Wait();
        }
    }
}
