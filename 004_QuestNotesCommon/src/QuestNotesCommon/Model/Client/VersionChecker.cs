/*
 * Compares the running version with the stored one and clears the local database on a mismatch. It
 * then asks the server for its latest and required versions and resolves to whether a newer
 * version exists.
 */
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Utility;
using System;
using System.Threading.Tasks;

namespace QuestNotesCommon.Model.Client
{
  public class VersionChecker
  {
    public static Task<bool> Check()
    {
      var storedVersionString = UserDataManager.StorageManager.Load("version");
      var version = DependencyUtility.Current.GetVersion();
      if (storedVersionString != null)
      {
        var storedVersion = new Version(storedVersionString);
        if (storedVersion != version)
        {
          UserDataManager.LocalDatabaseManager.Clear();
          UserDataManager.StorageManager.Save("version", version.ToString());
        }
      }
      var device = DependencyUtility.Current.GetDeviceType();
      // Web clients skip the server request and resolve to false.
      if (device == Devices.Web)
      {
        return TaskUtility.False;
      }
      var webClient = DependencyUtility.Current.CreateWebClient();
      var urlString = string.Format("{0}/Version.ashx?device={1}&require=1", "https://www.app-server.example/Api", device.GetDeviceId());
      return webClient.DownloadTaskAsync(urlString.GetNoCacheUrl()).ContinueWithHandled(p =>
      {
        // The response has the form "latest-required"; for example, "1.2.0-1.1.0" with client
        // version 1.0.0 sets IsOldClient and resolves to true.
        var split = p.Result.Split('-');
        var ver = split[0];
        var require = new Version(split[1]);
        if (version < require)
        {
          UserDataManager.IsOldClient = true;
        }
        var serverVersion = new Version(ver);
        return version < serverVersion; 
      }); 
    }
  }
}
