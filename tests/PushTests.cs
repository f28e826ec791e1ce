/*
 * Checks push-notification handling at boot and when messages arrive. It covers the registration
 * request sent to a local HTTP listener set as the house-ads link, the failure log for an empty
 * sender id, and listeners surviving a scene reload. It also covers field logging for received
 * notifications and which tap actions open a URL. Static settings changed for a test are restored
 * in finally blocks, so later tests boot with the originals.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

public class PushTests
{
    [Fact]
    public async Task RegistrationIdIsSentToTheHouseAdsServer()
    {
        // Binding port 0 lets the OS pick a free port. The listener is then stopped so
        // HttpListener can take that port.
        var port = new TcpListener(IPAddress.Loopback, 0);
        port.Start();
        var link = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port;
        port.Stop();
        using var server = new HttpListener();
        server.Prefixes.Add(link + "/");
        server.Start();
        // The context is requested before boot and awaited afterwards. The 5 s WaitAsync throws a
        // TimeoutException if no request arrives.
        var request = server.GetContextAsync();
        var saved = vg_interstitial.houseadslink;
        vg_interstitial.houseadslink = link;
        try
        {
            Play.Boot(toGame: false);
            // Only 0.1 s is run, so the registration request must go out within that time.
            Host.Wait(0.1f);
        }
        finally { vg_interstitial.houseadslink = saved; }
        var context = await request.WaitAsync(TimeSpan.FromSeconds(5));
        var sent = context.Request;
        context.Response.Close();
        Assert.Equal("/androidpush.php", sent.Url.AbsolutePath);
        // The logged id must equal the savedevicecode query value. The trailing newline keeps a
        // mere prefix from matching.
        Assert.True(Play.Logged("OnDeviceRegistered fired. registrationId -> " + sent.QueryString["savedevicecode"] + "\n"));
        Assert.Equal(vg_interstitial.GBundleId, sent.QueryString["bid"]);
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, sent.QueryString["deviceid"]);
    }

    [Fact]
    public void EmptySenderIdFailsAndOneListenerSurvivesEachLoad()
    {
        var saved = vg_interstitial.GAndroidPushNotId;
        vg_interstitial.GAndroidPushNotId = "";
        try { Play.Boot(); }
        finally { vg_interstitial.GAndroidPushNotId = saved; }
        Assert.True(Play.Logged("OnFailedToRegisterDevice fired."));
        var listener = Object.FindObjectOfType<NativeGCMListener>();
        // Reloading scene 0 runs start-up again. The first GCM listener must be the only one left,
        // with exactly one notification listener.
        SceneManager.LoadScene(0);
        Engine.Frame();
        Assert.Equal(0, Engine.Scene);
        Assert.Equal(new[] { listener }, Object.FindObjectsOfType<NativeGCMListener>());
        Assert.Single(Object.FindObjectsOfType<NativeNotificationListener>());
    }

    [Fact]
    public void ReceivedNotificationsAreLoggedWithoutEmptyFields()
    {
        Play.Boot(toGame: false);
        // "silent" has no value: it counts among the 3 fields but gets no line of its own.
        Play.Run("push title=Hi body=There silent");
        Assert.True(Play.Logged("notification.fields -> 3"));
        Assert.True(Play.Logged("notification[\"title\"] -> Hi") && Play.Logged("notification[\"body\"] -> There"));
        Assert.False(Play.Logged("notification[\"silent\"]"));
    }

    [Fact]
    public void TapsOpenTheStoreOrWebLinksOnly()
    {
        Play.Boot(toGame: false);
        // For opengame, actioninfo is URL-escaped into the store link ("&" becomes %26, "="
        // becomes %3D). For openurl, the https link passes unchanged.
        Play.Run("tap action=opengame actioninfo=com.game&x=1", "tap action=openurl actioninfo=https://example.com/news");
        Assert.True(Play.Logged("Application.OpenURL: market://details?id=com.game%26x%3D1"));
        Assert.True(Play.Logged("Application.OpenURL: https://example.com/news"));
        Play.Run("tap action=openurl actioninfo=ftp://example.com/f", "tap action=openurl actioninfo=/news", "tap action=share actioninfo=https://example.com/s");
        // Three pieces means two opens in all, so the ftp link, the relative path and the share
        // action open nothing.
        Assert.Equal(3, Play.Log.ToString().Split("Application.OpenURL").Length);
    }
}
