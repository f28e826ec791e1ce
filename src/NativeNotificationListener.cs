/*
 * Handles taps on native notifications by their "action" field. "opengame" opens the store page
 * for the package named in "actioninfo", escaped. "openurl" opens "actioninfo" only when it parses
 * as an absolute http or https link, and any other action does nothing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class NativeNotificationListener : MonoBehaviour 
{
	public bool debug = true;
	
	private static bool _instanceFound = false;
	
	#region Unity lifecyle methods

	void Awake()
	{
		NativeNotificationAgent.RetainGameObject(ref _instanceFound, gameObject);
	}

	void OnEnable()
	{
		NativeNotificationAgent.OnNotificationClicked += OnNotificationClicked;
	}
	
	void OnDisable()
	{
		NativeNotificationAgent.OnNotificationClicked -= OnNotificationClicked;
	}
	#endregion
	
	#region native event handlers.
	
	void OnNotificationClicked (Dictionary<string, string> notification)
	{
		// Indexing throws KeyNotFoundException when "action" is absent, or when "actioninfo" is
		// absent for one of the two handled actions.
		if(notification["action"] == "opengame")
		{
			Application.OpenURL("market://details?id="+Uri.EscapeDataString(notification["actioninfo"]));
		}
		else if(notification["action"] == "openurl")
		{
			string link = notification["actioninfo"];
			Uri uri;
			if (Uri.TryCreate(link, UriKind.Absolute, out uri) &&
			    (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
			{
				Application.OpenURL(link);
			}
		}
	}
	#endregion
}
