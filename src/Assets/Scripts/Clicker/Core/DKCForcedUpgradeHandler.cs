/*
 * Supplies the force-upgrade dialog content: localised title, body and button text looked up by
 * key on each read, and the store link that the button opens.
 */
using MelriLor.Core;
using MelriLor.Localisation;
using MelriLor.PCubed.AppIntegration;
using UnityEngine;
using UnityEngine.SceneManagement;
using AppServer;
using DKC.Online;
using MelriLor.Analytics.Service;
using System.Diagnostics;

using Stopwatch = System.Diagnostics.Stopwatch;
using Debug = UnityEngine.Debug;
using Fabric.Crashlytics;

public class DKCForcedUpgradeHandler : ForceUpgradeHandler
{ 
	/// <summary>
	/// Returned by URL and opened when the dialog button is pressed.
	/// </summary>
	public const string ForceUpgradeLink = "https://store-links.example/services/links/play/dkc";

	public override string Title
	{
		get
		{
			return Singleton<Localisation>.Instance.Translate("FORCE_UPGRADE_TITLE");
		}
	}


	public override string Body
	{
		get
		{
			return Singleton<Localisation>.Instance.Translate("FORCE_UPGRADE_BODY");
		}
	}


	public override string Button
	{
		get
		{
			return Singleton<Localisation>.Instance.Translate("FORCE_UPGRADE_BUTTON");
		}
	}
	public override string URL
	{
		get
		{
			return ForceUpgradeLink;
		}
	}
}
