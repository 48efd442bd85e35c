/*
 * Logs the player in to the PCubed user service as a coroutine and saves the resulting user
 * locally. Run waits for the manager to become ready and uses the static busy flag so concurrent
 * runs go one at a time. It then reuses an authenticated session, or logs in with a user loaded
 * from storage or a newly created anonymous one. When the login rejects the token, it asks the
 * auth service for a fresh token and tries once more. A resolved user is written back by
 * SavePCubedUserToDisk to a key-value store record and a PlayerPrefs id copy, which
 * LoadPCubedUserFromDisk and LoadPCubedId read back.
 */
using Fabric.Crashlytics;
using MelriLor.Core.Storage;
using MelriLor.PCubed;
using MelriLor.PCubed.AppIntegration;
using MelriLor.PCubed.Services;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AppServer
{
    public class PCubedLoginRequest
    {
        /// <summary>
        /// Shared by every instance, so only one Run proceeds past the readiness wait at a time.
        /// Once it is set, every exit path must reset it, or later runs wait forever.
        /// </summary>
        static bool s_busy = false;

        /// <summary>
        /// Set to None just before the login call and then to that call's final PCubed error. It is
        /// left untouched when the readiness wait times out, when an existing session is reused, or
        /// when no user can be obtained.
        /// </summary>
        public MelriLor.PCubed.Error Error;

        public enum PCubedIDSource
        {
            Any,
            KVS,
            PlayerPrefs
        }

        public PCubedLoginRequest()
        {
        }

        /// <summary>
        /// Coroutine. The timeout bounds only the wait for the manager to become ready, and it is
        /// measured in unscaled time so a paused or slowed time scale does not stretch it. For
        /// example, with the default 10 seconds and a manager that never becomes ready, the loop
        /// yields each frame until timeRemaining drops below zero, then exits without touching
        /// s_busy or Error.
        /// </summary>
        public IEnumerator Run(PCubedManager pcubed, float timeout = 10f)
        {
			User user = null;

            float timeRemaining = timeout;
            while (!pcubed.IsReady)
            {
                if (timeRemaining < 0f)
                {
                    DKCLog.Warning("Login failed: pcubed took to long to become ready.");
                    yield break;
                }
                else
                {
                    yield return null;
                    timeRemaining -= Time.unscaledDeltaTime;
                }
            }

            if (s_busy)
            {
                // Another run is in progress, so wait until it clears the flag before claiming it.
                yield return new WaitWhile(() => { return s_busy; });
            }

            s_busy = true;

            var userService = pcubed.GetService<MelriLor.PCubed.Services.UserService>();

            // If we're already logged in with PCubed, then we can just use that session.
            // Otherwise, we have to create/log in with the unique ID.
            if (userService.CurrentUser != null && userService.IsCurrentUserAuthenticated)
            {
                user = userService.CurrentUser;
            }
            else
            {
                // A stored user is tried before a new anonymous one is created, so the same
                // account is reused across launches.
                user = LoadPCubedUserFromDisk();
                if(user == null)
                {
                    var anonRequest = userService.CreateAnonymousUser();
                    yield return anonRequest.Wait();
                    if (anonRequest.Data.User != null)
                    {
                        user = anonRequest.Data.User;
                    }
                }

                if (user == null)
                {
                    s_busy = false;
                    yield break;
                }

				Error = MelriLor.PCubed.Error.None;
				// Logs in with the primary auth service's type and token, whether the user came
				// from storage or was just created.
				var loginRequest = userService.Login(null, user.PrimaryAuthService.Type, user.PrimaryAuthService.Token);
                yield return loginRequest.Wait();
                if(loginRequest.IsSuccessful && loginRequest.Data.User != null)
                {
                    user = loginRequest.Data.User;
                }
                else
                {
					if (loginRequest.Data.RequestStatus.PCubedError == MelriLor.PCubed.Error.InvalidFacebookToken ||
						loginRequest.Data.RequestStatus.PCubedError == MelriLor.PCubed.Error.InvalidGoogleToken)
					{
                        // If there was an issue logging into PCubed (ie authenticating a non-guest user, then, attempt and re-authenticate)
                        var handler = AuthServiceManager.Instance.GetAuthService(user.PrimaryAuthService.Type);
                        if (handler != null)
                        {
                            bool handlerSuccess = false;
                            bool handlerAuthenticated = false;
                            string handlerToken = string.Empty;
				            // The callback may arrive on a later frame. handlerAuthenticated marks
				            // that it has run, and a success counts only if it comes with a
				            // non-empty token.
				            handler.AuthenticateUser(true, (success, token) =>
				            {
                                handlerSuccess = success && !string.IsNullOrEmpty(token);
                                handlerToken = token; 
                                handlerAuthenticated = true;
				            });
                            yield return new WaitUntil(() => { return handlerAuthenticated; });

                            if (handlerSuccess)
                            {
					            // The second attempt uses the handler's service name with the
					            // fresh token. If it yields no user, user keeps its earlier value
					            // and is still saved below.
					            loginRequest = userService.Login(null, handler.AuthServiceName, handlerToken);
					            yield return loginRequest.Wait();
                                if(loginRequest.Data.User != null)
                                {
                                    user = loginRequest.Data.User;
                                }
                            }
                        }
					}
                    else if (loginRequest.Data.RequestStatus.PCubedError == MelriLor.PCubed.Error.LoginFailed)
					{
                        // Server couldn't log in - if this isn't due to connectivity issues (loginRequest.IsSuccessful == false), then - do nothing, we will use the locally generated pcubed ID when making server requests
					}
				}
                // After a token retry this reports the retried login's error, because loginRequest
                // was replaced.
                Error = loginRequest.Data.RequestStatus.PCubedError;
            }

            if(user != null)
            {
                DKCLog.Log("<color=#ff0000>PCubedLoginRequest: </color>Logged in with user " + user.PCubedID);
                // Saves whichever user was resolved, including a reused session or a stored user
                // whose login failed.
                SavePCubedUserToDisk(user);
                Crashlytics.SetUserIdentifier(user.PCubedID.ToString());
            }

            s_busy = false;
        }

        /// <summary>
        /// Writes the user's primary auth type, token and id, plus the PCubed id, into one
        /// key-value store entry, copies the id into PlayerPrefs, and flushes. A zero PCubedID
        /// falls back to LoadPCubedId, so an id that is already stored is not overwritten with 0.
        /// </summary>
        public static void SavePCubedUserToDisk(User user)
        {
            var pCubedId = user.PCubedID != 0 ? user.PCubedID : LoadPCubedId();
			var data = new Dictionary<string, Value>();
            data["type"] = user.PrimaryAuthService.Type;
            data["token"] = user.PrimaryAuthService.Token;
            data["id"] = user.PrimaryAuthService.ID;
            data["pcubedid"] = pCubedId;
			
            // Support old PlayerPrefs data, which will be used directly by Server Game if KVS version fails.
            PlayerPrefs.SetString("pcubedid",pCubedId.ToString());

            // An auth entry of type "guid" is stored under prefixed keys beside the primary
            // service in the same dictionary. Without one, those keys are not written.
            var guid = user.AllAuthServices.Find((auth => auth.Type == "guid"));

            if(guid != null)
            {
                data["guid:type"] = guid.Type;
                data["guid:token"] = guid.Token;
                data["guid:id"] = guid.ID;
            }

            KeyValueStorage.SetDictionary<Value>("PCubedUser", data);
			// Flushed at once, so the record is written before App.SetPCubedIdTracker runs.
			KeyValueStorage.Flush();

            App.SetPCubedIdTracker();
        }

        /// <summary>
        /// Rebuilds a User from the stored type, id and token only; the PCubed id and guid entries
        /// are not read here. Returns null when no record exists, which makes Run create an
        /// anonymous user.
        /// </summary>
        public static User LoadPCubedUserFromDisk()
        {
            DictionaryValue data;
            User user = null;
            if (KeyValueStorage.TryGetKeyValue("PCubedUser", out data))
            {
                user = new User(data["type"], data["id"], data["token"]);
            }

            return user;
        }

        /// <summary>
        /// Reads the id from the key-value store record first and falls back to the PlayerPrefs
        /// copy when the record is missing or holds zero. For example, with no record and
        /// PlayerPrefs holding "4821", the result is 4821. An absent or unparsable string gives 0,
        /// because long.TryParse writes 0 on failure.
        /// </summary>
        public static long LoadPCubedId(PCubedIDSource source = PCubedIDSource.Any)
        {
            DictionaryValue data;
            long pCubedId = 0;
            if (KeyValueStorage.TryGetKeyValue("PCubedUser", out data))
            {
                data.TryGetValue("pcubedid", out pCubedId);
            }

            if(pCubedId == 0)
            {
                var str = PlayerPrefs.GetString("pcubedid");
                long.TryParse(str, out pCubedId);
            }
                
            return pCubedId;
        }
    }
}
