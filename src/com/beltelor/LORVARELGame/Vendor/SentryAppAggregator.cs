/*
 * Posts a ping to the scheme, host and port of the Sentry reporting URL at path /ping, with the
 * app name, the current platform and the version joined by dots. The request is started and
 * tracked, and the WWW is returned so the caller can wait on it.
 */
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Logger.Reporting;
using UnityEngine;

namespace com.beltelor.LORVARELGame.Vendor {
  public static class SentryAppAggregator {
    public static WWW sendPing(SentryAPI.DSN dsn, string app, VersionNumber version, ILog log) {
      var url = dsn.reportingUrl;
      var urlStr = $"{url.Scheme}://{url.Host}:{url.Port}/ping";
      var form = new WWWForm();
      form.AddField("app", app);
      form.AddField("platform", Application.platform.ToString());
      form.AddField("version", version.withSeparator('.').asString);
      if (log.isDebug()) log.debug($"{nameof(SentryAppAggregator)}#{nameof(sendPing)} to {urlStr} with {app} ({version})");
      var www = new WWW(urlStr, form);
      www.trackWWWSend(nameof(SentryAppAggregator), form);
      return www;
    }
  }
}
