// Stand-ins for the push and local-notification plug-ins (NativeGCM, NativeGCMAgent,
// NativeNotificationAgent). No push service is reached: registration answers at once through
// the agent's events, and the host raises the notification events (a push arriving, a tap).
using System;
using System.Collections.Generic;
using UnityEngine;

public class NativeGCM
{
    static NativeGCM instance;
    string[] args;

    public static NativeGCM Instance() => instance ??= new NativeGCM();

    public void Init(string[] args, bool showNotifications, string serverLink) { this.args = args; }

    /// <summary>The id is made from the sender id and this device; an empty sender id fails.</summary>
    public void RegisterDevice()
    {
        if (string.IsNullOrEmpty(args?[0]))
            NativeGCMAgent.OnFailedToRegisterDevice?.Invoke("no sender id");
        else
            NativeGCMAgent.OnDeviceRegistered?.Invoke(args[0] + "-" + SystemInfo.deviceUniqueIdentifier);
    }
}

public static class NativeGCMAgent
{
    public static Action<string> OnDeviceRegistered, OnFailedToRegisterDevice, OnFailedToUnregisterDevice, OnMessageSentToCloud;
    public static Action OnDeviceUnregistered;
    public static Action<string, string> OnFailedToSendMessageToCloud, OnDeviceRegistrationIdPosted, OnFailedToPostDeviceRegistrationId;
    public static Action<Dictionary<string, string>> OnNotificationReceived;

    /// <summary>The first listener is kept across scene loads; a later one is destroyed.</summary>
    public static void RetainGameObject(ref bool instanceFound, GameObject listener)
    {
        if (instanceFound) { UnityEngine.Object.Destroy(listener); return; }
        instanceFound = true;
        UnityEngine.Object.DontDestroyOnLoad(listener);
    }
}

public static class NativeNotificationAgent
{
    public static Action<Dictionary<string, string>> OnNotificationClicked;

    public static void RetainGameObject(ref bool instanceFound, GameObject listener) =>
        NativeGCMAgent.RetainGameObject(ref instanceFound, listener);
}
