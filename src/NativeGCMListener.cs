/*
 * Connects the native push plugin to the game. On wake it hands its object and a static flag to
 * NativeGCMAgent.RetainGameObject and creates the NativeGCM singleton. On start it initialises
 * that singleton with the push id and house-ads link and asks it to register the device. While
 * enabled it listens to nine agent events. When a registration id arrives, it sends the id to the
 * house-ads server, and the other handlers only log, and only when _debug is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NativeGCMListener : MonoBehaviour
{
	/// <summary>
	/// Gates only the logging; the registration upload in OnDeviceRegistered runs whether or not
	/// this is set.
	/// </summary>
	private bool _debug = true;
	
	/// <summary>
	/// It is static, so every instance and scene load shares one flag, and it is passed by ref so
	/// the agent can change it.
	/// </summary>
	private static bool _instanceFound = false;
	
	#region  Unity lifecycle methods
	
	void Awake ()
	{
		NativeGCMAgent.RetainGameObject(ref _instanceFound, gameObject);
		NativeGCM.Instance();
	}
	
	void Start ()
	{
		#region Android Platform Init code.
		
		//For Android Platform Intialize your Project Number and Text Messages.
		string[] args = new string[1];
		// Only one argument is passed: the push id taken from vg_interstitial.
		args[0] = vg_interstitial.GAndroidPushNotId;
		
		Debug.Log("startup " + args[0]);

		// Unity runs Awake, then OnEnable, then Start, so the handlers are already subscribed when
		// registration is requested here and the callback cannot be missed.
		NativeGCM.Instance().Init(args, true,vg_interstitial.houseadslink );
		NativeGCM.Instance().RegisterDevice ();
		
		#endregion
	}

	/// <summary>
	/// The agent's events are static, so each += here needs its matching -= in OnDisable; otherwise
	/// a destroyed listener would still be called.
	/// </summary>
	void OnEnable()
	{
		// Register for native GCM events.
		NativeGCMAgent.OnDeviceRegistered += OnDeviceRegistered;
		NativeGCMAgent.OnFailedToRegisterDevice += OnFailedToRegisterDevice;
		NativeGCMAgent.OnDeviceUnregistered += OnDeviceUnregistered;
		NativeGCMAgent.OnFailedToUnregisterDevice += OnFailedToUnregisterDevice;
		NativeGCMAgent.OnMessageSentToCloud += OnMessageSentToCloud;
		NativeGCMAgent.OnFailedToSendMessageToCloud += OnFailedToSendMessageToCloud;
		NativeGCMAgent.OnDeviceRegistrationIdPosted += OnDeviceRegistrationIdPosted;
		NativeGCMAgent.OnFailedToPostDeviceRegistrationId += OnFailedToPostDeviceRegistrationId;
		NativeGCMAgent.OnNotificationReceived += OnNotificationReceived;
	}
	
	/// <summary>
	/// Mirrors OnEnable; keep the two lists in step when adding or removing an event.
	/// </summary>
	void OnDisable()
	{
		// Unregister from native GCM events.
		NativeGCMAgent.OnDeviceRegistered -= OnDeviceRegistered;
		NativeGCMAgent.OnFailedToRegisterDevice -= OnFailedToRegisterDevice;
		NativeGCMAgent.OnDeviceUnregistered -= OnDeviceUnregistered;
		NativeGCMAgent.OnFailedToUnregisterDevice -= OnFailedToUnregisterDevice;
		NativeGCMAgent.OnMessageSentToCloud -= OnMessageSentToCloud;
		NativeGCMAgent.OnFailedToSendMessageToCloud -= OnFailedToSendMessageToCloud;
		NativeGCMAgent.OnDeviceRegistrationIdPosted -= OnDeviceRegistrationIdPosted;
		NativeGCMAgent.OnFailedToPostDeviceRegistrationId -= OnFailedToPostDeviceRegistrationId;
		NativeGCMAgent.OnNotificationReceived -= OnNotificationReceived;
	}	
	#endregion
	
	#region native GCM event handlers.

	void OnDeviceRegistered (string registrationId)
	{
		 	// The upload runs as a coroutine on this component, so it stops if the object is
		 	// deactivated or destroyed before the request finishes.
		 	StartCoroutine (savecodenow(registrationId));
		
		if (_debug)
		{
			Debug.Log (GetType().ToString() + "::OnDeviceRegistered fired. registrationId -> " + registrationId);
		}
		
	}
	
		private IEnumerator savecodenow(string code)
	{
	  
		WWW www;

				// A GET to the house-ads link that carries the registration id,
				// vg_interstitial.GBundleId and SystemInfo.deviceUniqueIdentifier as query
				// parameters.
				www = new WWW(vg_interstitial.houseadslink+"/androidpush.php?savedevicecode="+code+"&bid="+vg_interstitial.GBundleId + "&deviceid="+SystemInfo.deviceUniqueIdentifier);
				
			
		
		// Yielding the WWW waits until the request completes; neither the response nor any error
		// is read afterwards.
		yield return www;
		
	}
	void OnFailedToRegisterDevice (string err)
	{
		if (_debug)
		{
			Debug.Log (GetType().ToString() + "::OnFailedToRegisterDevice fired. Error -> " + err);
		}
	}

	void OnDeviceUnregistered ()
	{
		if (_debug)
		{
			Debug.Log (GetType().ToString() + "::OnDeviceUnregistered fired.");
		}		
	}

	void OnFailedToUnregisterDevice (string err)
	{
		if (_debug)
		{
			Debug.Log (GetType().ToString() + "::OnFailedToUnregisterDevice fired. Error -> " + err);
		}		
	}
	
	void OnMessageSentToCloud (string msgId)
	{
		if (_debug)
		{
			Debug.Log (GetType().ToString() + "::OnMessageSentToCloud fired. msgId -> " + msgId);
		}		
	}
	
	void OnFailedToSendMessageToCloud (string msgId, string err)
	{
		if (_debug)
		{
			Debug.Log (GetType().ToString() + "::OnFailedToSendMessageToCloud fired. " +
				       "msgId -> " + msgId + ", Error -> " + err);
		}		
	}
	
	void OnDeviceRegistrationIdPosted (string registrationId, string response)
	{
		if (_debug)
		{
			Debug.Log (GetType().ToString() + "::OnDeviceRegistrationIdPosted fired. " + 
					   "registrationId -> " + registrationId + 
				       ", response -> " + response);
		}		
	}
	
	void OnFailedToPostDeviceRegistrationId (string registrationId, string err)
	{
		if (_debug)
		{
			Debug.Log (GetType().ToString() + "::OnFailedToPostDeviceRegistrationId fired. " + 
					   "registrationId -> " + registrationId +
				       ", Error -> " + err);
		}		
	}
	
	/// <summary>
	/// called when a remote notification is received.
	/// </summary>
	void OnNotificationReceived (Dictionary<string,string> notification)
	{
		if (_debug)
		{
			Debug.Log (GetType().ToString() + "::OnNotificationReceived fired. notification.fields -> " + notification.Count);
			
			// Keys are copied to a list and indexed one by one, and each non-null value is logged
			// as notification["key"] -> value.
			List<string> keys = new List<string>(notification.Keys);
			for (int i = 0; i < keys.Count; i++)
			{
				string key = keys[i];
				if (key != null)
				{
					string value = notification[key];
					if (value != null)
					{
						Debug.Log("notification[\"" + key + "\"] -> " + value);
					}
				}
			}		
		}
	}	
	
	#endregion
	
}
