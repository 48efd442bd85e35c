/*
 * Wraps the game server's event, chest, daily-login, store-seed and admin endpoints as
 * asynchronous operations. Each request method builds a POST Request that carries the current user
 * from m_userService and adds its arguments. It then wraps the request in an AsyncOperation (or a
 * BasicAsyncOperation) together with a static parse method, passes it to m_requestManager and
 * returns the operation. The parse methods turn the dictionary-and-list response tree into the
 * small result structs declared here. When the request did not succeed, most parsers return those
 * structs with default or empty fields. Many request methods share one parser, so one result
 * struct can come back from quite different endpoints.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using AppServer;
using UnityEngine;
using Fabric.Crashlytics;
using MelriLor.PCubed.Services;

/// <summary>
/// EventService keeps no fields of its own. Every method reads m_userService.CurrentUser when it is
/// called, so each request goes out under whichever user is current at that moment. Each operation
/// is given its request and parser before SendRequest is called, and every request method here
/// keeps that order.
/// </summary>
public class EventService : OnlineService
{
	/// <summary>
	/// Result of ParseDailyLoginResult, produced for both GetDailyLoginData and SetDailyLoginTimer.
	/// Both fields stay at their defaults (false and 0) when the request fails or the response has
	/// no "daily" object.
	/// </summary>
	public struct DailyLoginResult
	{
		/// <summary>
		/// Read from "daily"."nc" with Convert.ToBoolean.
		/// </summary>
		public bool IsNewCalendar;
		/// <summary>
		/// Read from "daily"."ts" with Convert.ToInt64, so a boxed long 120 and a numeric string
		/// "120" both give 120.
		/// </summary>
		public long UnlockTimestamp;
	}

	/// <summary>
	/// Result of ParseOpenChestResult for OpenChest and SetChestTimer. Each field is left at its
	/// default when its key is missing from the "chest" object.
	/// </summary>
	public struct OpenChestResult
	{
		/// <summary>
		/// Taken from "chest"."o" with Convert.ToBoolean.
		/// </summary>
		public bool AllowedToOpen;
		/// <summary>
		/// Taken from "chest"."ts". A value that cannot be formatted as a number makes the parse
		/// throw instead of leaving this field at 0.
		/// </summary>
		public long UnlockTimestamp;
	}

	/// <summary>
	/// Built by ParseUpdateScoreResult from the "event_data" object and the top-level "st" value of
	/// an update_score response.
	/// </summary>
	public struct UpdateScoreResult
	{
		public LeaderboardEntry UserScore;
		/// <summary>
		/// Zero when the response has no "st" key. Otherwise it is Convert.ToInt32 of that value,
		/// so a long 3 and a string "3" both give 3.
		/// </summary>
		public int Stars;
	}


	public struct DailyRewardsDayResult
	{
		public int Day;
		public string ChestID;
		public long Rank;
		public int Tier;
	}

	/// <summary>
	/// Shared result of six daily-reward endpoints, from claiming and listing to the admin resets.
	/// ParseDailyRewardResult always sets DailyRewards to a list, which is empty when the request
	/// fails or the response has no "rewards".
	/// </summary>
	public struct ClaimDailyRewardsResult
	{
		public List<LeaderboardDailyReward> DailyRewards;
	}

	/// <summary>
	/// Filled from the "energy" object by ParseEnergyResetResult, for both ResetEnergy and
	/// SetEnergyTimer. Reset comes from "r" and Timestamp from "ts".
	/// </summary>
	public struct ResetEnergyResult
	{
		public bool Reset;
		public long Timestamp;
	}

	/// <summary>
	/// Filled by ParseResetFomoSeedResult from the "offers" object. Both fields stay 0 unless the
	/// response holds both "store" and "offers".
	/// </summary>
	public struct ResetFomoSeedResult
	{
		public long Timestamp;
		public long Seed;
	}

    /// <summary>
    /// Returned by GetOpponents and SetEnergy, whose responses both go through
    /// ParseGetOpponentsResult. Matches is EventData's m list and stays null when the request
    /// fails.
    /// </summary>
    public struct GetOpponentsResult
	{
		public List<LeaderboardEntry> Matches;

		/// <summary>
		/// Prints the first three matches on separate lines when there are at least three. With one
		/// or two matches, only Matches[0] is printed.
		/// </summary>
		public override string ToString()
		{
			if (Matches.Count >= 3)
			{
				return string.Format("{0}\n{1}\n{2}", Matches[0], Matches[1], Matches[2]);
			}
			else
			{
				return string.Format("{0}", Matches[0]);
			}
		}
	}

	/// <summary>
	/// One row of a get_users_by_alias response. ID comes from "user_id" and Alias from "alias";
	/// each is null when its key is missing or its value is not a string.
	/// </summary>
	public struct UserByAlias
	{
		public string ID;
		public string Alias;
	}

	/// <summary>
	/// Refreshes one event through /event. The response goes through ParseEventResult, so the
	/// operation's result is a list even though only one id is sent.
	/// </summary>
	public AsyncOperation<List<EventData>> RefreshEvents(long eventId)
	{
		Request request = new Request("/event", m_userService.CurrentUser, Request.Type.POST);
		request.SetArgument("event_id", eventId);
		AsyncOperation<List<EventData>> operation = new AsyncOperation<List<EventData>>(m_requestManager, request, ParseEventResult);
		m_requestManager.SendRequest(request);
		return operation;
	}

	/// <summary>
	/// Batch form that posts all ids as "event_ids" to /2/event. It shares ParseEventResult with
	/// the single-id overload, so both overloads yield the same list shape.
	/// </summary>
	public AsyncOperation<List<EventData>> RefreshEvents(IList<long> eventIds)
	{
		Request request = new Request("/2/event", m_userService.CurrentUser, Request.Type.POST);
		request.SetArgument("event_ids", eventIds);
		AsyncOperation<List<EventData>> operation = new AsyncOperation<List<EventData>>(m_requestManager, request, ParseEventResult);
		m_requestManager.SendRequest(request);
		return operation;
	}

	/// <summary>
	/// Asks /4/event/matchmake for opponents, sending the event, cooldown and attack power. The
	/// reply's "event_data" object is parsed into GetOpponentsResult.Matches.
	/// </summary>
	public AsyncOperation<GetOpponentsResult> GetOpponents(long eventId, int cooldownSeconds, int attackPower)
	{
		Request request = new Request("/4/event/matchmake", m_userService.CurrentUser, Request.Type.POST);
		request.SetArgument("event_id", eventId);
		request.SetArgument("cooldown", cooldownSeconds);
		request.SetArgument("attack_power", attackPower);
		AsyncOperation<GetOpponentsResult> operation = new AsyncOperation<GetOpponentsResult>(m_requestManager, request, ParseGetOpponentsResult);
		m_requestManager.SendRequest(request);
		return operation;
	}

	/// <summary>
	/// Posts the event and cooldown to set_energy and reads the reply with the matchmaking parser.
	/// The result therefore holds whatever m list the returned event data carries.
	/// </summary>
	public AsyncOperation<GetOpponentsResult> SetEnergy(long eventId, int cooldownSeconds)
	{
		Request request = new Request("/event/set_energy", m_userService.CurrentUser, Request.Type.POST);
		request.SetArgument("event_id", eventId);
		request.SetArgument("cooldown", cooldownSeconds);
		AsyncOperation<GetOpponentsResult> operation = new AsyncOperation<GetOpponentsResult>(m_requestManager, request, ParseGetOpponentsResult);
		m_requestManager.SendRequest(request);
		return operation;
	}

	/// <summary>
	/// Reports a finished raid. Several parameter names differ from their argument keys:
	/// defenderPlayerID is sent as "defender_id", powerLevel as "power" and avatarCharacterID as
	/// "monster_id". Keep the keys unchanged when renaming parameters. The reply gives the user's
	/// score entry and a star count.
	/// </summary>
	public AsyncOperation<UpdateScoreResult> UpdateScore(long eventId, long defenderPlayerID, int score, int attackerLevel, int powerLevel, int defenderPower, int attackersKilled, int defendersKilled, int attackersTotal, int defendersTotal, int raidLocation, string avatarCharacterID)
	{
		Request request = new Request("/4/event/update_score", m_userService.CurrentUser, Request.Type.POST);
		request.SetArgument("event_id", eventId);
		request.SetArgument("defender_id", defenderPlayerID);
		request.SetArgument("score", score);
		request.SetArgument("attacker_level", attackerLevel);
		request.SetArgument("power", powerLevel);
		request.SetArgument("defender_power", defenderPower);
		request.SetArgument("attackers_killed", attackersKilled);
		request.SetArgument("defenders_killed", defendersKilled);
		request.SetArgument("monster_id", avatarCharacterID);
		request.SetArgument("attackers_total", attackersTotal);
		request.SetArgument("defenders_total", defendersTotal);
		request.SetArgument("raid_location", raidLocation);
		AsyncOperation<UpdateScoreResult> operation = new AsyncOperation<UpdateScoreResult>(m_requestManager, request, ParseUpdateScoreResult);
		m_requestManager.SendRequest(request);
		return operation;
	}
	/// <summary>
	/// Unlike the other request methods, this returns null instead of an operation when there is no
	/// user service or the current user is not authenticated, so callers must check for null. The
	/// optional callback is invoked from the parser with the same result that the operation yields.
	/// </summary>
	public AsyncOperation<LimitedTimeEventService.RankedRewardResult> GetRankedRewardData(int eventID, Action<LimitedTimeEventService.RankedRewardResult> callback = null)
	{
		if (m_userService == null || !m_userService.IsCurrentUserAuthenticated)
		{
			return null;
		}
		Request request = new Request("/1/event/get_ranked_reward", m_userService.CurrentUser, Request.Type.POST);
		request.SetArgument("event_id", eventID);
		// The id is read from the current user only after the authentication check above, so an
		// unauthenticated user never reaches this line.
		request.SetArgument("pcubed_id", m_userService.CurrentUser.PCubedID);
		// The lambda captures callback so that the shared static parser can call it; passing null
		// only skips that call.
		AsyncOperation<LimitedTimeEventService.RankedRewardResult> operation = new AsyncOperation<LimitedTimeEventService.RankedRewardResult>(m_requestManager, request, (r) => ParseRankedRewardResult(r, callback));
		m_requestManager.SendRequest(request);
		return operation;
	}
	/// <summary>
	/// Uses BasicAsyncOperation with no parser and no arguments beyond the current user, so there
	/// is no result struct to read.
	/// </summary>
	public BasicAsyncOperation ResetRaidedMessages()
	{
		Request request = new Request("/event/reset_msgs", m_userService.CurrentUser, Request.Type.POST);
		BasicAsyncOperation operation = new BasicAsyncOperation(m_requestManager, request);
		m_requestManager.SendRequest(request);
		return operation;
	}

	/// <summary>
	/// Requests a chest opening for the event with the given cooldown. The reply's "chest" object
	/// is read into AllowedToOpen and UnlockTimestamp.
	/// </summary>
	public AsyncOperation<OpenChestResult> OpenChest(long eventId, int cooldownSeconds)
	{
		Request request = new Request("/2/chest/open", m_userService.CurrentUser, Request.Type.POST);
		request.SetArgument("event_id", eventId);
		request.SetArgument("cooldown", cooldownSeconds);
		AsyncOperation<OpenChestResult> operation = new AsyncOperation<OpenChestResult>(m_requestManager, request, ParseOpenChestResult);
		m_requestManager.SendRequest(request);
		return operation;
	}

	/// <summary>
	/// Sends no arguments besides the current user. ParseEnergyResetResult reads "energy"."r" and
	/// "energy"."ts" from the reply.
	/// </summary>
	public AsyncOperation<ResetEnergyResult> ResetEnergy()
	{
		Request request = new Request("/event/reset_energy", m_userService.CurrentUser, Request.Type.POST);
		AsyncOperation<ResetEnergyResult> operation = new AsyncOperation<ResetEnergyResult>(m_requestManager, request, ParseEnergyResetResult);
		m_requestManager.SendRequest(request);
		return operation;
	}

	/// <summary>
	/// Always posts reset_seed = true to /store/seed. The seed and timestamp are read back from the
	/// response's "offers" object.
	/// </summary>
	public AsyncOperation<ResetFomoSeedResult> ResetFomoSeed()
	{
		Request request = new Request("/store/seed", m_userService.CurrentUser, Request.Type.POST);
		request.SetArgument("reset_seed", true);
		AsyncOperation<ResetFomoSeedResult> operation = new AsyncOperation<ResetFomoSeedResult>(m_requestManager, request, ParseResetFomoSeedResult);
		m_requestManager.SendRequest(request);
		return operation;
	}

	/// <summary>
	/// Reads the daily-login state with no extra arguments. The admin call SetDailyLoginTimer
	/// returns the same DailyLoginResult shape.
	/// </summary>
	public AsyncOperation<DailyLoginResult> GetDailyLoginData()
	{
		Request request = new Request("/daily/get", m_userService.CurrentUser, Request.Type.POST);
		AsyncOperation<DailyLoginResult> operation = new AsyncOperation<DailyLoginResult>(m_requestManager, request, ParseDailyLoginResult);
		m_requestManager.SendRequest(request);
		return operation;
	}

	/// <summary>
	/// Claims all daily rewards for the event using the current user's PCubedID. The rewards come
	/// back in the "rewards" list, parsed by ParseDailyRewardResult.
	/// </summary>
	public AsyncOperation<ClaimDailyRewardsResult> ClaimDailyRewards(long eventID)
	{
		Request request = new Request("/event/claim_all_daily_rewards", m_userService.CurrentUser, Request.Type.POST);
		request.SetArgument("event_id", eventID);
		request.SetArgument("pcubed_id", m_userService.CurrentUser.PCubedID);
		AsyncOperation<ClaimDailyRewardsResult> operation = new AsyncOperation<ClaimDailyRewardsResult>(m_requestManager, request, ParseDailyRewardResult);
		m_requestManager.SendRequest(request);
		return operation;
	}

	/// <summary>
	/// Takes the same arguments and uses the same parser as ClaimDailyRewards, but posts to
	/// claim_final_reward.
	/// </summary>
	public AsyncOperation<ClaimDailyRewardsResult> ClaimFinalReward(long eventID)
	{
		Request request = new Request("/event/claim_final_reward", m_userService.CurrentUser, Request.Type.POST);
		request.SetArgument("event_id", eventID);
		request.SetArgument("pcubed_id", m_userService.CurrentUser.PCubedID);
		AsyncOperation<ClaimDailyRewardsResult> operation = new AsyncOperation<ClaimDailyRewardsResult>(m_requestManager, request, ParseDailyRewardResult);
		m_requestManager.SendRequest(request);
		return operation;
	}

	/// <summary>
	/// Posts to claim_daily_rewards with the event and the current user's PCubedID, and reads the
	/// "rewards" list the same way as the other claim calls.
	/// </summary>
	public AsyncOperation<ClaimDailyRewardsResult> GetUnclaimedDailyRewards(long eventID)
	{
		Request request = new Request("/event/claim_daily_rewards", m_userService.CurrentUser, Request.Type.POST);
		request.SetArgument("event_id", eventID);
		request.SetArgument("pcubed_id", m_userService.CurrentUser.PCubedID);
		AsyncOperation<ClaimDailyRewardsResult> operation = new AsyncOperation<ClaimDailyRewardsResult>(m_requestManager, request, ParseDailyRewardResult);
		m_requestManager.SendRequest(request);
		return operation;
	}

	/// <summary>
	/// Admin claim of a single day and tier. isTestClaim is forwarded as "is_test_claim", and the
	/// reply is parsed like the other claim calls.
	/// </summary>
	public AsyncOperation<ClaimDailyRewardsResult> ClaimDailyReward(long eventID, int day, int tier, bool isTestClaim)
	{
		Request request = new Request("/admin/event/claim_daily_reward", m_userService.CurrentUser, Request.Type.POST);
		request.SetArgument("event_id", eventID);
		request.SetArgument("pcubed_id", m_userService.CurrentUser.PCubedID);
		request.SetArgument("day", day);
		request.SetArgument("tier", tier);
		request.SetArgument("is_test_claim", isTestClaim);
		AsyncOperation<ClaimDailyRewardsResult> operation = new AsyncOperation<ClaimDailyRewardsResult>(m_requestManager, request, ParseDailyRewardResult);
		m_requestManager.SendRequest(request);
		return operation;
	}

	/// <summary>
	/// Admin search for users that match pattern within an event. The event id is a string here,
	/// while the player-side calls take a long.
	/// </summary>
	public AsyncOperation<GetUsersByAliasResult> GetUsersByAlias(string eventID, string pattern)
	{
		Request request = new Request("/admin/event/get_users_by_alias", m_userService.CurrentUser, Request.Type.POST);
		request.SetArgument("pcubed_id", m_userService.CurrentUser.PCubedID);
		request.SetArgument("event_id", eventID);
		request.SetArgument("pattern", pattern);
		AsyncOperation<GetUsersByAliasResult> operation = new AsyncOperation<GetUsersByAliasResult>(m_requestManager, request, ParseGetUsersByAliasResult);
		m_requestManager.SendRequest(request);
		return operation;
	}

	/// <summary>
	/// Admin call that removes the current user's score for one day. The reply is read as user
	/// leaderboard data by ParseGetUserLeaderboardDataResult.
	/// </summary>
	public AsyncOperation<GetUserLeaderboardDataResult> DeleteUserLeaderboardScore(string eventID, int day)
	{
		Request request = new Request("/admin/event/delete_user_score", m_userService.CurrentUser, Request.Type.POST);
		request.SetArgument("pcubed_id", m_userService.CurrentUser.PCubedID);
		request.SetArgument("event_id", eventID);
		request.SetArgument("day", day);
		AsyncOperation<GetUserLeaderboardDataResult> operation = new AsyncOperation<GetUserLeaderboardDataResult>(m_requestManager, request, ParseGetUserLeaderboardDataResult);
		m_requestManager.SendRequest(request);
		return operation;
	}

	/// <summary>
	/// Sets the current user's score for one day and returns the same reply shape as
	/// DeleteUserLeaderboardScore.
	/// </summary>
	public AsyncOperation<GetUserLeaderboardDataResult> SetUserLeaderboardScore(string eventID, int day, int score)
	{
		Request request = new Request("/admin/event/set_user_score", m_userService.CurrentUser, Request.Type.POST);
		request.SetArgument("pcubed_id", m_userService.CurrentUser.PCubedID);
		request.SetArgument("event_id", eventID);
		request.SetArgument("day", day);
		request.SetArgument("score", score);
		AsyncOperation<GetUserLeaderboardDataResult> operation = new AsyncOperation<GetUserLeaderboardDataResult>(m_requestManager, request, ParseGetUserLeaderboardDataResult);
		m_requestManager.SendRequest(request);
		return operation;
	}

	/// <summary>
	/// Unlike the neighbouring admin calls, the target user comes from pcubedID rather than from
	/// the current user. json is sent unchanged as "data".
	/// </summary>
	public AsyncOperation<GetUserLeaderboardDataResult> SetUserLeaderboardData(string eventID, string pcubedID, string json)
	{
		Request request = new Request("/admin/event/set_user_lb_data", m_userService.CurrentUser, Request.Type.POST);
		request.SetArgument("pcubed_id", pcubedID);
		request.SetArgument("event_id", eventID);
		request.SetArgument("data", json);
		AsyncOperation<GetUserLeaderboardDataResult> operation = new AsyncOperation<GetUserLeaderboardDataResult>(m_requestManager, request, ParseGetUserLeaderboardDataResult);
		m_requestManager.SendRequest(request);
		return operation;
	}

	/// <summary>
	/// Admin override of the energy cooldown for the current user. The reply is read by the same
	/// parser that ResetEnergy uses.
	/// </summary>
	public AsyncOperation<ResetEnergyResult> SetEnergyTimer(int cooldownSeconds)
	{
		Request request = new Request("/admin/event/set_energy_timer", m_userService.CurrentUser, Request.Type.POST);
		request.SetArgument("pcubed_id", m_userService.CurrentUser.PCubedID);
		request.SetArgument("cooldown", cooldownSeconds);
		AsyncOperation<ResetEnergyResult> operation = new AsyncOperation<ResetEnergyResult>(m_requestManager, request, ParseEnergyResetResult);
		m_requestManager.SendRequest(request);
		return operation;
	}

	/// <summary>
	/// Admin override of a chest cooldown for the event. The reply is read into OpenChestResult
	/// like the reply of OpenChest.
	/// </summary>
	public AsyncOperation<OpenChestResult> SetChestTimer(long eventId, int cooldownSeconds)
	{
		Request request = new Request("/admin/chest/set_timer", m_userService.CurrentUser, Request.Type.POST);
		request.SetArgument("pcubed_id", m_userService.CurrentUser.PCubedID);
		request.SetArgument("event_id", eventId);
		request.SetArgument("cooldown", cooldownSeconds);
		AsyncOperation<OpenChestResult> operation = new AsyncOperation<OpenChestResult>(m_requestManager, request, ParseOpenChestResult);
		m_requestManager.SendRequest(request);
		return operation;
	}

	/// <summary>
	/// Admin override of the daily-login cooldown. The reply is read into DailyLoginResult like the
	/// reply of GetDailyLoginData.
	/// </summary>
	public AsyncOperation<DailyLoginResult> SetDailyLoginTimer(int cooldownSeconds)
	{
		Request request = new Request("/admin/daily/set_timer", m_userService.CurrentUser, Request.Type.POST);
		request.SetArgument("pcubed_id", m_userService.CurrentUser.PCubedID);
		request.SetArgument("cooldown", cooldownSeconds);
		AsyncOperation<DailyLoginResult> operation = new AsyncOperation<DailyLoginResult>(m_requestManager, request, ParseDailyLoginResult);
		m_requestManager.SendRequest(request);
		return operation;
	}

	/// <summary>
	/// Deletes the user with the given id. The reply's "deleted" list becomes
	/// DeleteUserResult.DeletedKeys.
	/// </summary>
	public AsyncOperation<DeleteUserResult> DeleteUser(string id)
	{
		Request request = new Request("/admin/event/delete_user", m_userService.CurrentUser, Request.Type.POST);
		request.SetArgument("user_to_delete", id);
		AsyncOperation<DeleteUserResult> operation = new AsyncOperation<DeleteUserResult>(m_requestManager, request, ParseDeleteUserResult);
		m_requestManager.SendRequest(request);
		return operation;
	}

	/// <summary>
	/// Deletes the messages of one user. onlyDeleteNeverExpiring is forwarded as the flag argument,
	/// and the reply is parsed like the reply of DeleteUser.
	/// </summary>
	public AsyncOperation<DeleteUserResult> DeleteUserMessages(string id, bool onlyDeleteNeverExpiring)
	{
		Request request = new Request("/admin/event/delete_user_messages", m_userService.CurrentUser, Request.Type.POST);
		request.SetArgument("user_to_delete", id);
		request.SetArgument("only_unlimted", onlyDeleteNeverExpiring);
		AsyncOperation<DeleteUserResult> operation = new AsyncOperation<DeleteUserResult>(m_requestManager, request, ParseDeleteUserResult);
		m_requestManager.SendRequest(request);
		return operation;
	}

	/// <summary>
	/// Bulk admin deletion of messages. incremental, startingID and endingID are passed through
	/// unchanged, and the deleted keys come back in DeleteUserResult.
	/// </summary>
	public AsyncOperation<DeleteUserResult> DeleteEveryonesMessages(bool onlyDeleteNeverExpiring, long incremental, long startingID, long endingID)
	{
		Request request = new Request("/admin/event/delete_everyones_messages", m_userService.CurrentUser, Request.Type.POST);
		request.SetArgument("only_unlimited", onlyDeleteNeverExpiring);
		request.SetArgument("incremental", incremental);
		request.SetArgument("starting_id", startingID);
		request.SetArgument("ending_id", endingID);
		AsyncOperation<DeleteUserResult> operation = new AsyncOperation<DeleteUserResult>(m_requestManager, request, ParseDeleteUserResult);
		m_requestManager.SendRequest(request);
		return operation;
	}

	/// <summary>
	/// Admin reset of all daily rewards for the current user in the event. The reply is parsed like
	/// the claim calls.
	/// </summary>
	public AsyncOperation<ClaimDailyRewardsResult> ResetAllDailyRewards(long eventID)
	{
		Request request = new Request("/admin/event/reset_all_daily_rewards", m_userService.CurrentUser, Request.Type.POST);
		request.SetArgument("event_id", eventID);
		request.SetArgument("pcubed_id", m_userService.CurrentUser.PCubedID);
		AsyncOperation<ClaimDailyRewardsResult> operation = new AsyncOperation<ClaimDailyRewardsResult>(m_requestManager, request, ParseDailyRewardResult);
		m_requestManager.SendRequest(request);
		return operation;
	}

	/// <summary>
	/// The day is sent as "day_number" here but as "day" in ClaimDailyReward.
	/// </summary>
	public AsyncOperation<ClaimDailyRewardsResult> ResetDailyReward(long eventID, int day)
	{
		Request request = new Request("/admin/event/reset_daily_reward", m_userService.CurrentUser, Request.Type.POST);
		request.SetArgument("event_id", eventID);
		request.SetArgument("pcubed_id", m_userService.CurrentUser.PCubedID);
		request.SetArgument("day_number", day);
		AsyncOperation<ClaimDailyRewardsResult> operation = new AsyncOperation<ClaimDailyRewardsResult>(m_requestManager, request, ParseDailyRewardResult);
		m_requestManager.SendRequest(request);
		return operation;
	}

	/// <summary>
	/// Shared by DeleteUser, DeleteUserMessages and DeleteEveryonesMessages. DeletedKeys stays null
	/// when the request fails.
	/// </summary>
	public struct DeleteUserResult
	{
		public List<string> DeletedKeys;
	}

	/// <summary>
	/// Filled by ParseDeleteRedisKeyResult; Deleted stays false when the request fails.
	/// </summary>
	public struct DeleteRedisKeyResult
	{
		public bool Deleted;
	}

	/// <summary>
	/// Deletes one stored key by name. The reply's boolean "deleted" becomes
	/// DeleteRedisKeyResult.Deleted.
	/// </summary>
	public AsyncOperation<DeleteRedisKeyResult> DeleteRedisKey(string key)
	{
		Request request = new Request("/admin/event/delete_redis_key", m_userService.CurrentUser, Request.Type.POST);
		request.SetArgument("key", key);
		AsyncOperation<DeleteRedisKeyResult> operation = new AsyncOperation<DeleteRedisKeyResult>(m_requestManager, request, ParseDeleteRedisKeyResult);
		m_requestManager.SendRequest(request);
		return operation;
	}

	/// <summary>
	/// Lists the stored keys that match pattern. The reply's "keys" array is converted to strings.
	/// </summary>
	public AsyncOperation<GetRedisKeysResult> GetRedisKeys(string pattern)
	{
		Request request = new Request("/admin/event/get_redis_keys", m_userService.CurrentUser, Request.Type.POST);
		request.SetArgument("pattern", pattern);
		AsyncOperation<GetRedisKeysResult> operation = new AsyncOperation<GetRedisKeysResult>(m_requestManager, request, ParseGetRedisKeysResult);
		m_requestManager.SendRequest(request);
		return operation;
	}

	/// <summary>
	/// Fetches the values for the given keys, forwarding includeNull. The reply is formatted into
	/// display text by ParseGetRedisValuesResult.
	/// </summary>
	public AsyncOperation<GetRedisValuesResult> GetRedisValues(string[] keys, bool includeNull)
	{
		Request request = new Request("/admin/event/get_redis_values", m_userService.CurrentUser, Request.Type.POST);
		request.SetArgument("keys", keys);
		request.SetArgument("include_null", includeNull);
		AsyncOperation<GetRedisValuesResult> operation = new AsyncOperation<GetRedisValuesResult>(m_requestManager, request, ParseGetRedisValuesResult);
		m_requestManager.SendRequest(request);
		return operation;
	}

	/// <summary>
	/// Asks get_user_info about the user with id and reads the reply with the same values parser
	/// that GetRedisValues uses.
	/// </summary>
	public AsyncOperation<GetRedisValuesResult> GetUserInfo(string id, bool includeNull)
	{
		Request request = new Request("/admin/event/get_user_info", m_userService.CurrentUser, Request.Type.POST);
		request.SetArgument("pcubed_id", id);
		request.SetArgument("include_null", includeNull);
		AsyncOperation<GetRedisValuesResult> operation = new AsyncOperation<GetRedisValuesResult>(m_requestManager, request, ParseGetRedisValuesResult);
		m_requestManager.SendRequest(request);
		return operation;
	}

	/// <summary>
	/// Keys stays null when the request fails.
	/// </summary>
	public struct GetRedisKeysResult
	{
		public List<string> Keys;
	}

	/// <summary>
	/// Maps each key to display text such as "a -&gt; 5 (30)", not to the raw value; see
	/// ParseGetRedisValuesResult.
	/// </summary>
	public struct GetRedisValuesResult
	{
		public Dictionary<string, string> KeysToValues;
	}

	/// <summary>
	/// Each field is the JSON text of one top-level response subtree, re-serialized with MiniJSON,
	/// or null when that key is absent. The Set methods below also take their data as strings and
	/// return this same shape.
	/// </summary>
	public struct GetLeaderboardDataResult
	{
		public string CurrentTiers;
		public string CurrentDailyRewards;
		public string DefaultTiers;
		public string DefaultDailyRewards;
		public string Scoreboards;
		public string ScoreboardUserCounts;
	}

	/// <summary>
	/// One scoreboard row of a user's leaderboard data. Each field is a long read from the matching
	/// lower-case key, and is 0 when that key is missing.
	/// </summary>
	[Serializable]
	public struct UserLeaderboardData
	{
		public long Day;
		public long Rank;
		public long Tier;
		public long Score;
	}

	/// <summary>
	/// After parsing, ScoreBoards is never null. ClaimedRewards and UserState are set only when
	/// their keys are present.
	/// </summary>
	[Serializable]
	public struct GetUserLeaderboardDataResult
	{
		public List<UserLeaderboardData> ScoreBoards;
		public List<string> ClaimedRewards;
		public LeaderboardEntry UserState;
	}

	/// <summary>
	/// Admin read of an event's leaderboard configuration and a slice of a scoreboard. The range
	/// bounds and the day are forwarded as given.
	/// </summary>
	public AsyncOperation<GetLeaderboardDataResult> GetLeaderboardData(int eventID, int scoreboardMinRange, int scoreboardMaxRange, int scoreboardDay)
	{
		Request request = new Request("/admin/event/get_leaderboard_data", m_userService.CurrentUser, Request.Type.POST);
		request.SetArgument("event_id", eventID);
		request.SetArgument("pcubed_id", m_userService.CurrentUser.PCubedID);
		request.SetArgument("scoreboard_min_range", scoreboardMinRange);
		request.SetArgument("scoreboard_max_range", scoreboardMaxRange);
		request.SetArgument("scoreboard_day", scoreboardDay);
		AsyncOperation<GetLeaderboardDataResult> operation = new AsyncOperation<GetLeaderboardDataResult>(m_requestManager, request, ParseGetLeaderboardDataResult);
		m_requestManager.SendRequest(request);
		return operation;
	}

	/// <summary>
	/// pcubedID is an int here, while the other admin calls either take the id as a string or use
	/// the current user's id.
	/// </summary>
	public AsyncOperation<GetUserLeaderboardDataResult> GetUserLeaderboardData(int pcubedID, int eventID)
	{
		Request request = new Request("/admin/event/get_user_leaderboard_data", m_userService.CurrentUser, Request.Type.POST);
		request.SetArgument("event_id", eventID);
		request.SetArgument("pcubed_id", pcubedID);
		AsyncOperation<GetUserLeaderboardDataResult> operation = new AsyncOperation<GetUserLeaderboardDataResult>(m_requestManager, request, ParseGetUserLeaderboardDataResult);
		m_requestManager.SendRequest(request);
		return operation;
	}

	/// <summary>
	/// This setter and the three after it share one pattern: data is sent as text under "data", and
	/// the reply is read as a full GetLeaderboardDataResult.
	/// </summary>
	public AsyncOperation<GetLeaderboardDataResult> SetCurrentDailyRewards(int eventID, string data)
	{
		Request request = new Request("/admin/event/set_current_daily_rewards", m_userService.CurrentUser, Request.Type.POST);
		request.SetArgument("event_id", eventID);
		request.SetArgument("pcubed_id", m_userService.CurrentUser.PCubedID);
		request.SetArgument("data", data);
		AsyncOperation<GetLeaderboardDataResult> operation = new AsyncOperation<GetLeaderboardDataResult>(m_requestManager, request, ParseGetLeaderboardDataResult);
		m_requestManager.SendRequest(request);
		return operation;
	}

	public AsyncOperation<GetLeaderboardDataResult> SetCurrentTiers(int eventID, string data)
	{
		Request request = new Request("/admin/event/set_current_tiers", m_userService.CurrentUser, Request.Type.POST);
		request.SetArgument("event_id", eventID);
		request.SetArgument("pcubed_id", m_userService.CurrentUser.PCubedID);
		request.SetArgument("data", data);
		AsyncOperation<GetLeaderboardDataResult> operation = new AsyncOperation<GetLeaderboardDataResult>(m_requestManager, request, ParseGetLeaderboardDataResult);
		m_requestManager.SendRequest(request);
		return operation;
	}

	public AsyncOperation<GetLeaderboardDataResult> SetDefaultDailyRewards(int eventID, string data)
	{
		Request request = new Request("/admin/event/set_default_daily_rewards", m_userService.CurrentUser, Request.Type.POST);
		request.SetArgument("event_id", eventID);
		request.SetArgument("pcubed_id", m_userService.CurrentUser.PCubedID);
		request.SetArgument("data", data);
		AsyncOperation<GetLeaderboardDataResult> operation = new AsyncOperation<GetLeaderboardDataResult>(m_requestManager, request, ParseGetLeaderboardDataResult);
		m_requestManager.SendRequest(request);
		return operation;
	}

	public AsyncOperation<GetLeaderboardDataResult> SetDefaultTiers(int eventID, string data)
	{
		Request request = new Request("/admin/event/set_default_tiers", m_userService.CurrentUser, Request.Type.POST);
		request.SetArgument("event_id", eventID);
		request.SetArgument("pcubed_id", m_userService.CurrentUser.PCubedID);
		request.SetArgument("data", data);
		AsyncOperation<GetLeaderboardDataResult> operation = new AsyncOperation<GetLeaderboardDataResult>(m_requestManager, request, ParseGetLeaderboardDataResult);
		m_requestManager.SendRequest(request);
		return operation;
	}

	/// <summary>
	/// The same json text is sent under both "user_scores_json" and "data", and no event id is
	/// sent.
	/// </summary>
	public AsyncOperation<GetLeaderboardDataResult> SetLeaderboardUserCounts(string json)
	{
		Request request = new Request("/admin/event/set_leaderboard_user_counts", m_userService.CurrentUser, Request.Type.POST);
		request.SetArgument("pcubed_id", m_userService.CurrentUser.PCubedID);
		request.SetArgument("user_scores_json", json);
		request.SetArgument("data", json);
		AsyncOperation<GetLeaderboardDataResult> operation = new AsyncOperation<GetLeaderboardDataResult>(m_requestManager, request, ParseGetLeaderboardDataResult);
		m_requestManager.SendRequest(request);
		return operation;
	}

    public struct GetUsersByAliasResult
    {
        public List<UserByAlias> MatchedUsers;
    }

    /// <summary>
    /// Turns the "event_data" array into EventData objects in response order. A failed request
    /// yields an empty list, not null.
    /// </summary>
    private static List<EventData> ParseEventResult(Request request)
	{
		// 10 is only the starting capacity; a response with more events just grows the list.
		List<EventData> events = new List<EventData>(10);
		if (request.IsSuccessful)
		{
			// On success, "event_data" must be present and must be a list. Each element is passed
			// to EventData.Parse as a dictionary.
			List<object> eventData = request.ResponseData["event_data"] as List<object>;
			for (int i = 0; i < eventData.Count; i++)
			{
				IDictionary<string, object> data = eventData[i] as IDictionary<string, object>;
				EventData newEvent = EventData.Parse(data);
				events.Add(newEvent);
			}
		}
		return events;
	}

	/// <summary>
	/// Unlike ParseEventResult, this reads "event_data" as a single object and keeps only its m
	/// list.
	/// </summary>
	private static GetOpponentsResult ParseGetOpponentsResult(Request request)
	{
		GetOpponentsResult result = new GetOpponentsResult();
		if (request.IsSuccessful)
		{
			IDictionary<string, object> eventData = request.ResponseData["event_data"] as IDictionary<string, object>;
			EventData data = EventData.Parse(eventData);

			result.Matches = data.m;
		}
		return result;
	}

	/// <summary>
	/// Takes the us entry from the parsed event data. Stars is read separately because "st" sits at
	/// the top level of the response, not inside "event_data".
	/// </summary>
	private static UpdateScoreResult ParseUpdateScoreResult(Request request)
	{
		UpdateScoreResult result = new UpdateScoreResult();

		if (request.IsSuccessful)
		{
			IDictionary<string, object> data = request.ResponseData["event_data"] as IDictionary<string, object>;
			EventData eventData = EventData.Parse(data);
			result.UserScore = eventData.us;
			object starsResponse;
			if (request.ResponseData.TryGetValue("st", out starsResponse))
			{
				result.Stars = Convert.ToInt32(starsResponse);
			}
		}

		return result;
	}

	/// <summary>
	/// This parser has no IsSuccessful check. It always builds a result from ResponseData, then
	/// hands it to callback if one was given, and finally returns it to the operation.
	/// </summary>
	private static LimitedTimeEventService.RankedRewardResult ParseRankedRewardResult(Request request, Action<LimitedTimeEventService.RankedRewardResult> callback)
	{
		LimitedTimeEventService.RankedRewardResult rewardResult = LimitedTimeEventService.RankedRewardResult.CreateFromDataTree(request.ResponseData, null);
		if (callback != null)
		{
			callback(rewardResult);
		}
		return rewardResult;
	}

	/// <summary>
	/// Converts each entry of "deleted" with Convert.ToString, so numbers become their text form;
	/// for example, 42 becomes "42".
	/// </summary>
	private static DeleteUserResult ParseDeleteUserResult(Request request)
	{
		DeleteUserResult result = new DeleteUserResult();
		if (request.IsSuccessful)
		{
			List<object> rawKeys = request.ResponseData["deleted"] as List<object>;
			List<string> keys = new List<string>();
			for (int i = 0; i < rawKeys.Count; i++)
			{
				string key = Convert.ToString(rawKeys[i]);
				keys.Add(key);
			}
			result.DeletedKeys = keys;
		}
		return result;
	}

	private static DeleteRedisKeyResult ParseDeleteRedisKeyResult(Request request)
	{
		DeleteRedisKeyResult result = new DeleteRedisKeyResult();
		if (request.IsSuccessful)
		{
			// This is an unboxing cast, so "deleted" must be a boxed bool. A number such as 1
			// would throw InvalidCastException here.
			bool deleted = (bool)(request.ResponseData["deleted"]);
			result.Deleted = deleted;
		}
		return result;
	}

	/// <summary>
	/// Same conversion as ParseDeleteUserResult, applied to the "keys" array.
	/// </summary>
	private static GetRedisKeysResult ParseGetRedisKeysResult(Request request)
	{
		GetRedisKeysResult result = new GetRedisKeysResult();
		if (request.IsSuccessful)
		{
			List<object> rawKeys = request.ResponseData["keys"] as List<object>;
			List<string> keys = new List<string>();
			for (int i = 0; i < rawKeys.Count; i++)
			{
				string key = Convert.ToString(rawKeys[i]);
				keys.Add(key);
			}
			result.Keys = keys;
		}
		return result;
	}

	/// <summary>
	/// Builds one display string per key. For example, {"a": {"value": "5", "ttl": 30}, "b": null}
	/// gives "a -&gt; 5 (30)" for a and "null" for b. An entry with neither "value" nor "ttl" gives
	/// just "a -&gt; ". KeysToValues stays null when the response lacks "result".
	/// </summary>
	private static GetRedisValuesResult ParseGetRedisValuesResult(Request request)
	{
		GetRedisValuesResult result = new GetRedisValuesResult();
		if (request.IsSuccessful)
		{
			object resultResponse;
			if (request.ResponseData.TryGetValue("result", out resultResponse))
			{
				// The "result" value must be a Dictionary<string, object>, or this cast throws.
				Dictionary<string, object> keysToValues = (Dictionary<string, object>)resultResponse;
				Dictionary<string, string> keysToValuesParsed = new Dictionary<string, string>();
				foreach (KeyValuePair<string, object> kv in keysToValues)
				{
					string key = kv.Key;
					// Casting a null entry yields null without throwing, which the null check
					// below relies on. A non-null entry must be a Dictionary<string, object>, or
					// the cast throws.
					Dictionary<string, object> dict = (Dictionary<string, object>)kv.Value;
					if (kv.Value == null)
					{
						keysToValuesParsed.Add(key, "null");
					}
					else
					{
						string valueText = key + " -> ";
						if (dict.ContainsKey("value"))
						{
							// String concatenation calls ToString on non-string values, so a
							// number 5 is appended as "5".
							valueText += dict["value"];
						}
						if (dict.ContainsKey("ttl"))
						{
							valueText += string.Format(" ({0})", dict["ttl"]);
						}
						keysToValuesParsed.Add(key, valueText);
					}
				}
				result.KeysToValues = keysToValuesParsed;
			}
		}
		return result;
	}

	/// <summary>
	/// Copies each of six optional top-level keys back into JSON text. A missing key leaves its
	/// field null, so a reply to an admin Set call may fill only some of the fields.
	/// </summary>
	private static GetLeaderboardDataResult ParseGetLeaderboardDataResult(Request request)
	{
		GetLeaderboardDataResult result = new GetLeaderboardDataResult();
		if (request.IsSuccessful)
		{
			object resultResponse;
			if (request.ResponseData.TryGetValue("current_tiers", out resultResponse))
			{
				// Json.Serialize turns the parsed subtree back into JSON text; for example, a list
				// holding 1 and 2 becomes "[1,2]".
				result.CurrentTiers = Json.Serialize(resultResponse);
			}
			if (request.ResponseData.TryGetValue("current_daily_rewards", out resultResponse))
			{
				result.CurrentDailyRewards = Json.Serialize(resultResponse);
			}
			if (request.ResponseData.TryGetValue("default_tiers", out resultResponse))
			{
				result.DefaultTiers = Json.Serialize(resultResponse);
			}
			if (request.ResponseData.TryGetValue("default_daily_rewards", out resultResponse))
			{
				result.DefaultDailyRewards = Json.Serialize(resultResponse);
			}
			if (request.ResponseData.TryGetValue("scoreboard", out resultResponse))
			{
				result.Scoreboards = Json.Serialize(resultResponse);
			}
			if (request.ResponseData.TryGetValue("scoreboard_user_counts", out resultResponse))
			{
				result.ScoreboardUserCounts = Json.Serialize(resultResponse);
			}
		}
		return result;
	}

	/// <summary>
	/// ScoreBoards is created before the success check, so callers always get a list, which is
	/// empty on failure.
	/// </summary>
	private static GetUserLeaderboardDataResult ParseGetUserLeaderboardDataResult(Request request)
	{
		GetUserLeaderboardDataResult result = new GetUserLeaderboardDataResult();
		result.ScoreBoards = new List<UserLeaderboardData>();
		if (request.IsSuccessful)
		{
			object data;
			if (request.ResponseData.TryGetValue("scoreboards", out data))
			{
				// "scoreboards" must be a list; each element must be a dictionary, because the
				// element is used without a null check.
				List<object> rawResultArray = data as List<object>;
				for (int i = 0; i < rawResultArray.Count; i++)
				{
					UserLeaderboardData uld = new UserLeaderboardData();
					Dictionary<string, object> jsonUserData = rawResultArray[i] as Dictionary<string, object>;
					object temp = null;
					if (jsonUserData.TryGetValue("day", out temp))
					{
						// This unboxing cast needs the value to be a boxed long, which MiniJSON
						// produces for integer literals. A value such as 3.5 arrives as a double
						// and fails the cast. The same holds for rank, tier and score.
						uld.Day = (long)temp;
					}
					if (jsonUserData.TryGetValue("rank", out temp))
					{
						uld.Rank = (long)temp;
					}
					if (jsonUserData.TryGetValue("tier", out temp))
					{
						uld.Tier = (long)temp;
					}
					if (jsonUserData.TryGetValue("score", out temp))
					{
						uld.Score = (long)temp;
					}
					result.ScoreBoards.Add(uld);
				}
			}
			if (request.ResponseData.TryGetValue("claimed_rewards", out data))
			{
				List<object> rawResultArray = data as List<object>;
				result.ClaimedRewards = new List<string>();
				for (int i = 0; i < rawResultArray.Count; i++)
				{
					// "as string" gives null for a non-string entry, and that null is still added,
					// so the list keeps the response's count.
					string res = rawResultArray[i] as string;
					result.ClaimedRewards.Add(res);
				}
			}
			if (request.ResponseData.TryGetValue("user_state", out data))
			{
				IDictionary<string, object> jsonResult = (data as IDictionary<string, object>);
				// The "user_state" object is handed to LeaderboardEntry.Parse as a dictionary.
				LeaderboardEntry userState = LeaderboardEntry.Parse<LeaderboardEntry>(jsonResult);
				result.UserState = userState;
			}
		}
		return result;
	}

	/// <summary>
	/// Reads the "chest" object only when the request succeeded. chestObj is reused as the scratch
	/// value for each lookup inside it.
	/// </summary>
	public static OpenChestResult ParseOpenChestResult(Request request)
	{
		OpenChestResult result = new OpenChestResult();
		object chestObj;
		if (request.IsSuccessful && request.ResponseData.TryGetValue("chest", out chestObj))
		{
            // This cast throws if "chest" holds something other than a dictionary. A JSON null
            // passes the cast and is caught by the null check below.
            IDictionary<string, object> chestData = (IDictionary<string, object>)chestObj;

            if (chestData != null)
			{
				if (chestData.TryGetValue("ts", out chestObj))
				{
					try
					{
						result.UnlockTimestamp = Convert.ToInt64(chestObj);
					}
					catch (FormatException exception)
					{
						// Only FormatException is recorded, tagged with the offending value. The
						// rethrow keeps the original exception, so the whole parse fails instead
						// of returning a zero timestamp; other conversion exceptions propagate
						// without a record.
						Crashlytics.RecordCustomException("AttackChestTimer", "Invalid value: " + chestObj, exception.StackTrace);
						throw;
					}
				}
				if (chestData.TryGetValue("o", out chestObj))
				{
					result.AllowedToOpen = Convert.ToBoolean(chestObj);
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Works like ParseOpenChestResult, but reads "daily", with "ts" as the unlock time and "nc" as
	/// IsNewCalendar.
	/// </summary>
	public static DailyLoginResult ParseDailyLoginResult(Request request)
	{
		DailyLoginResult result = new DailyLoginResult();
		object dailyObj;
		if (request.IsSuccessful && request.ResponseData.TryGetValue("daily", out dailyObj))
		{
            IDictionary<string, object> dailyData = (IDictionary<string, object>)dailyObj;
            
			if (dailyData != null)
			{
				if (dailyData.TryGetValue("ts", out dailyObj))
				{
					try
					{
						result.UnlockTimestamp = Convert.ToInt64(dailyObj);
					}
					catch (FormatException exception)
					{
						// Records the bad "ts" value and rethrows, so a malformed timestamp fails
						// the parse rather than yielding 0.
						Crashlytics.RecordCustomException("GailyLoginGetRequest", "Invalid value: " + dailyObj, exception.StackTrace);
						throw;
					}
				}
				if (dailyData.TryGetValue("nc", out dailyObj))
				{
					result.IsNewCalendar = Convert.ToBoolean(dailyObj);
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Each element of "rewards" is handed to LeaderboardDailyReward.Parse as a dictionary, and the
	/// results are kept in response order.
	/// </summary>
	public static ClaimDailyRewardsResult ParseDailyRewardResult(Request request)
	{
		ClaimDailyRewardsResult result = new ClaimDailyRewardsResult();
		result.DailyRewards = new List<LeaderboardDailyReward>();
		object rewardsObj;
		if (request.IsSuccessful && request.ResponseData.TryGetValue("rewards", out rewardsObj))
		{
			// This direct cast requires "rewards" to be a List<object>; any other type throws
			// InvalidCastException.
			List<object> rewardsList = (List<object>)rewardsObj;
			for (int i = 0; i < rewardsList.Count; i++)
			{
				IDictionary<string, object> rewardsData = rewardsList[i] as IDictionary<string, object>;
				LeaderboardDailyReward resultReward = LeaderboardDailyReward.Parse(rewardsData);
				result.DailyRewards.Add(resultReward);
			}
		}
		return result;
	}

	/// <summary>
	/// There is no try/catch around the timestamp here, unlike the chest and daily parsers, so a
	/// malformed "ts" throws without a Crashlytics record.
	/// </summary>
	public static ResetEnergyResult ParseEnergyResetResult(Request request)
	{
		ResetEnergyResult result = new ResetEnergyResult();
		object energyObj;
		if (request.IsSuccessful && request.ResponseData.TryGetValue("energy", out energyObj))
		{
            IDictionary<string, object> energyData = (IDictionary<string, object>)energyObj;

            if (energyData != null)
			{
				if (energyData.TryGetValue("ts", out energyObj))
				{
					result.Timestamp = Convert.ToInt64(energyObj);
				}
				if (energyData.TryGetValue("r", out energyObj))
				{
					result.Reset = Convert.ToBoolean(energyObj);
				}
			}
		}
		return result;
	}

	/// <summary>
	/// MatchedUsers stays null when the request fails or the response has no "matched_users".
	/// Otherwise it holds one UserByAlias per element, in response order.
	/// </summary>
	public static GetUsersByAliasResult ParseGetUsersByAliasResult(Request request)
	{
		GetUsersByAliasResult result = new GetUsersByAliasResult();
		object obj;
		if (request.IsSuccessful && request.ResponseData.TryGetValue("matched_users", out obj))
		{
			List<object> rawResultArray = obj as List<object>;
			// The list is sized to the raw array up front; each element must be a dictionary,
			// because the element is used without a null check.
			List<UserByAlias> results = new List<UserByAlias>(rawResultArray.Count);
			for (int i = 0; i < rawResultArray.Count; i++)
			{
				Dictionary<string, object> rawResult = rawResultArray[i] as Dictionary<string, object>;
				UserByAlias res = new UserByAlias();
				if (rawResult.TryGetValue("user_id", out obj))
				{
					res.ID = obj as string;
				}
				if (rawResult.TryGetValue("alias", out obj))
				{
					res.Alias = obj as string;
				}
				results.Add(res);
			}
			result.MatchedUsers = results;
		}
		return result;
	}


	/// <summary>
	/// Both "store" and "offers" are looked up at the top level of the response. "store" must be a
	/// non-null dictionary but is only checked, while "ts" and "seed" are read from "offers". For
	/// example, {"store": {}, "offers": {"ts": 100, "seed": 7}} gives Timestamp 100 and Seed 7.
	/// </summary>
	public static ResetFomoSeedResult ParseResetFomoSeedResult(Request request)
	{
		ResetFomoSeedResult result = new ResetFomoSeedResult();
		object storeObj;
		if (request.IsSuccessful && request.ResponseData.TryGetValue("store", out storeObj))
		{
		    IDictionary<string, object> storeData = (IDictionary<string, object>)storeObj;
            if (storeData != null && request.ResponseData.TryGetValue("offers", out storeObj))
			{
			    // storeData is reused to hold the "offers" dictionary from this point on.
			    storeData = (IDictionary<string, object>)storeObj;
				if (storeData != null)
				{
					if (storeData.TryGetValue("ts", out storeObj))
					{
						result.Timestamp = Convert.ToInt64(storeObj);
					}
					if (storeData.TryGetValue("seed", out storeObj))
					{
						result.Seed = Convert.ToInt64(storeObj);
					}
				}
			}
		}
		return result;
	}
}
