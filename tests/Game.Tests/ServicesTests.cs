/*
 * Tests service wrappers against a fake Android and Unity layer: the geocoder's country lookup and
 * its fallbacks, the Sentry Android bridge, the Sentry ping request, and ad-close results read
 * from Java maps. The fake AndroidJavaObject answers each class and method from values set with
 * setAnswer, which can also be an exception to throw. It records the calls made, which tests read
 * through AndroidJavaObject.calls and Engine.lastCall. xUnit makes a new instance for each test,
 * so the constructor runs Engine.reset before every test.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using com.beltelor.LORVARELGame.beltarix;
using com.beltelor.LORVARELGame.Services;
using com.beltelor.LORVARELGame.Vendor;
using com.beltelor.LORVARELGame.Vendor.SentryAndroid;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Logger.Reporting;
using UnityEngine;
using Xunit;

namespace Game.Tests {
  public class ServicesTests {
    public ServicesTests() { Engine.reset(); }

    static ITLPGeocoder newGeocoder() {
      // The constructor is non-public, hence the nonPublic argument. A new geocoder for each
      // assertion makes every check read the answers as they are set at that moment.
      return (ITLPGeocoder) Activator.CreateInstance(typeof(LORVARELGeocoder), true);
    }

    [Fact]
    public void geocoding() {
      var activity = new AndroidJavaObject("android.app.Activity");
      // These answers build the chain from currentActivity through getSystemService to
      // TelephonyManager that the geocoder walks.
      AndroidJavaObject.setAnswer("com.unity3d.player.UnityPlayer", "currentActivity", activity);
      AndroidJavaObject.setAnswer("android.app.Activity", "getSystemService", new AndroidJavaObject("android.telephony.TelephonyManager"));
      AndroidJavaObject.setAnswer("android.telephony.TelephonyManager", "getSimCountryIso", "lt");
      AndroidJavaObject.setAnswer("com.beltelor.tlplib.Bridge", "countryCodeFromLastKnownLocation", "pl");
      // A SIM country of "lt" wins over the location result "pl".
      Assert.Equal("Some(lt)", newGeocoder().androidCountryCode.value.get.ToString());
      // With an empty SIM code, the lookup uses the last known location, and geocode wraps it in a
      // GeocodeResult.
      AndroidJavaObject.setAnswer("android.telephony.TelephonyManager", "getSimCountryIso", "");
      Assert.Equal("Some(GeocodeResult(pl))", newGeocoder().geocode().value.get.ToString());
      // The location call throws and no network code is set, so the lookup yields None instead of
      // failing.
      AndroidJavaObject.setAnswer("com.beltelor.tlplib.Bridge", "countryCodeFromLastKnownLocation", new Exception("no location"));
      Assert.True(newGeocoder().androidCountryCode.value.get.isNone);
      // Once a network country code is set, it is used when the SIM code is empty and the location
      // call throws.
      AndroidJavaObject.setAnswer("android.telephony.TelephonyManager", "getNetworkCountryIso", "de");
      Assert.Equal("Some(de)", newGeocoder().androidCountryCode.value.get.ToString());
      // A platform other than Android gives None even though the answers are still set.
      Application.platform = RuntimePlatform.LinuxPlayer;
      Assert.True(newGeocoder().androidCountryCode.value.get.isNone);

      // The no-op geocoder returns None until the console command "us" sets an override; "reset"
      // clears it. The console is reopened before each command.
      Assert.True(LORVARELGeocoderNoOp.instance.geocode().value.isNone);
      DConsole.instance.show();
      Engine.click("ITLPGeocoderExts/us");
      Assert.Equal("Some(GeocodeResult(us))", LORVARELGeocoderNoOp.instance.geocode().value.get.ToString());
      DConsole.instance.show();
      Engine.click("ITLPGeocoderExts/reset");
      Assert.True(LORVARELGeocoderNoOp.instance.geocode().value.isNone);
    }

    [Fact]
    public void sentry_bridge_sends_static_data_once_and_each_error() {
      var bridge = SentryAndroidAPI.instance.get;
      var user = new SentryAPI.UserInterface(
        new SentryAPI.UserId("u1").some(), F.none<string>(), F.none<SentryAPI.IpAddress>(), "a@b.c".some(),
        new Dictionary<string, string>()
      );
      // Creating the handler sends the user and the static tags and extras at once; absent options
      // arrive as null arguments to setUser.
      var onError = bridge.createOnError(new SentryAPI.SendOnErrorData(
        new Dictionary<string, SentryAPI.Tag> { { "flavor", new SentryAPI.Tag("FKRs") } },
        new Dictionary<string, string> { { "build", "7" } }, user.some(),
        new SentryAPI.ExtraData(new Dictionary<string, SentryAPI.Tag>(), new Dictionary<string, string> { { "screen", "Start" } })
      ));
      Assert.Equal(new object[] { "u1", null, null, "a@b.c", null }, Engine.lastCall("setUser").args);
      Assert.Contains(AndroidJavaObject.calls, c => c.method == "put" && (string) c.args[0] == "flavor" && (string) c.args[1] == "FKRs");
      var pushes = AndroidJavaObject.calls.Count(c => c.method.StartsWith("setStatic"));

      // The backtrace is sent as three parallel arrays of method names, file names and line
      // numbers. A frame without file info becomes null and -1.
      onError(new LogEvent("boom", SentryAPI.LogLevel.Error, ImmutableList.Create(
        new BacktraceElem("Main.Start", new BacktraceElem.FileInfo("Main.cs", 12).some()),
        new BacktraceElem("Loop", F.none<BacktraceElem.FileInfo>())
      )));
      var stack = Engine.lastCall("getSentryStackTraceElems").args;
      Assert.Equal(new[] { "Main.Start", "Loop" }, stack[0]);
      Assert.Equal(new[] { "Main.cs", null }, stack[1]);
      Assert.Equal(new[] { 12, -1 }, stack[2]);
      var report = Engine.lastCall("report").args;
      Assert.Equal("boom", report[1]);
      Assert.Equal("Main.Start", report[3]);
      // The extra data for each error, here "screen", is sent with every report.
      Assert.Contains(AndroidJavaObject.calls, c => c.method == "put" && (string) c.args[0] == "screen");

      onError(new LogEvent("bare", SentryAPI.LogLevel.Fatal, ImmutableList<BacktraceElem>.Empty));
      Assert.Equal("unknown", Engine.lastCall("report").args[3]);
      Assert.Equal(pushes, AndroidJavaObject.calls.Count(c => c.method.StartsWith("setStatic")));
    }

    [Fact]
    public void sentry_ping_posts_to_the_dsn_host() {
      // Binding port 0 makes the OS pick a free port; the listener is stopped so HttpListener can
      // take that port.
      var free = new TcpListener(IPAddress.Loopback, 0);
      free.Start();
      var port = ((IPEndPoint) free.LocalEndpoint).Port;
      free.Stop();
      using (var listener = new HttpListener()) {
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        // The wait for a request starts before sendPing so the request is not missed; the test
        // allows up to 10 seconds for it.
        var context = listener.GetContextAsync();
        SentryAppAggregator.sendPing(
          new SentryAPI.DSN(new Uri($"http://key@127.0.0.1:{port}/42")), "kids", new VersionNumber(1, 2, 3), new ConsoleLog()
        );
        Assert.True(context.Wait(10000));
        var request = context.Result.Request;
        // The ping goes to /ping on the DSN host, and neither the key nor project id 42 is in the
        // path; the body is form-encoded app, platform and version.
        Assert.Equal("/ping", request.Url.AbsolutePath);
        Assert.Equal("app=kids&platform=Android&version=1.2.3", new StreamReader(request.InputStream).ReadToEnd());
        context.Result.Response.Close();
      }
    }

    [Fact]
    public void beltarix_reads_ad_close_results_from_java_maps() {
      Assert.True(BeltarixApi.init(true).value.get.isNone);
      // Each map class gets its own answer for get, so the network map and the error map can be
      // changed apart.
      AndroidJavaObject.setAnswer("test.AdMap", "get", "AdMob");
      AndroidJavaObject.setAnswer("test.ErrMap", "get", "");
      var map = new AndroidJavaObject("test.AdMap");
      var errMap = new AndroidJavaObject("test.ErrMap").some();
      var r = new BeltarixApi.AdCloseResult(BeltarixApi.AdCloseReason.Closed, map, errMap);
      Assert.Equal("AdMob", r.adNetwork);
      Assert.True(r.errorInBetween.isNone);
      AndroidJavaObject.setAnswer("test.ErrMap", "get", "timeout");
      Assert.Equal("Some(timeout)", new BeltarixApi.AdCloseResult(BeltarixApi.AdCloseReason.Closed, map, errMap).errorInBetween.ToString());
      // When the network map throws, adNetwork becomes "N/A", and errorInBetween is None even
      // though the error map would answer "timeout".
      AndroidJavaObject.setAnswer("test.AdMap", "get", new Exception("gone"));
      r = new BeltarixApi.AdCloseResult(BeltarixApi.AdCloseReason.Skipped, map, errMap);
      Assert.Equal("N/A", r.adNetwork);
      Assert.True(r.errorInBetween.isNone);
      Assert.Equal(BeltarixApi.AdCloseReason.Skipped, r.reason);
    }
  }
}
