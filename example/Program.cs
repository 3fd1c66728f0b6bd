/*
 * Runs one LSDataService in the same process and calls it over HTTP as its own client. The
 * program's state lives in the handlers attached to the service's four events: a captured layout
 * item and a fixed list of timed log lines. Those handlers are attached before the host opens, and
 * each proxy call below reaches them through the hosted endpoint. The proxy is closed before the
 * host.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using LSData;

namespace LSDataExample
{
  /// <summary>
  /// Plays the host program's part: opens one LSDataService with a handler on each event, then
  /// calls it as a client through LSDataProxy.
  /// </summary>
  class Program
  {
    static void Main()
    {
      // Holds whatever the set handler last received, and the get handler returns it, so a get
      // before any set yields null.
      HackShowLayoutItem kept = null;
      var logs = new List<PlayerLogItem>
      {
        new PlayerLogItem(DateTime.Now.AddMinutes(-30), "Show 1 loaded"),
        new PlayerLogItem(DateTime.Now.AddMinutes(-4), "Layout 2 on channel 3"),
        new PlayerLogItem(DateTime.Now.AddMinutes(-1), "Switched to A1"),
      };

      var service = new LSDataService();
      service.SetShowLayoutHackEvent += (sender, e) => kept = e.HackShowLayout;
      service.GetShowLayoutHackEvent += () => kept;
      service.LiteSwitchTriggerEvent += (sender, e) => "Switching to " + e.LiteSwitchCode + " for " + e.OverrideSwitchDuration + " seconds";
      service.GetPlayerStatusEvent += (sender, e) =>
      {
        var status = new PlayerStatus { CurrentPlayerState = "Playing" };
        // With the default of 10 minutes, the cutoff is ten minutes ago, so the -4 and -1 minute
        // entries pass and the -30 minute entry is dropped.
        var cutoff = DateTime.Now.AddMinutes(-e.MinutesOfLogsBack);
        foreach (var log in logs.Where(l => l.LogTime >= cutoff))
          status.Add(log);
        return status;
      };

      var baseAddress = new Uri("http://localhost:8733/");
      // Passing the instance, not a type, means every call uses the handlers attached above.
      var host = new ServiceHost(service, baseAddress);
      host.AddServiceEndpoint(typeof(ILSData), new BasicHttpBinding(), LSDataService.Endpoint);
      host.Open();

      // The base address ends in a slash, so appending the same relative Endpoint the host used
      // gives the address it listens on.
      var proxy = new LSDataProxy(new BasicHttpBinding(), new EndpointAddress(baseAddress + LSDataService.Endpoint));
      proxy.SetShowLayoutHack(new HackShowLayoutItem(1, 2, 3, true));
      var item = proxy.GetShowLayoutHack();
      Console.WriteLine("Show {0}, layout {1}, channel {2}, online {3}", item.showID, item.layoutID, item.channelID, item.online);
      Console.WriteLine(proxy.TriggerLiteSwitch("A1", 30));
      // No seconds are given, so the handler reports 0 seconds.
      Console.WriteLine(proxy.TriggerLiteSwitch("B2"));
      var playerStatus = proxy.GetPlayerStatus();
      Console.WriteLine("Player: " + playerStatus.CurrentPlayerState);
      foreach (var log in playerStatus.PlayerLogs)
        Console.WriteLine("  {0:HH:mm:ss} {1}", log.LogTime, log.LogEntry);

      proxy.Close();
      host.Close();
    }
  }
}
