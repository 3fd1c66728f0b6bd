/*
 * Checks each service operation end to end. Every test attaches handlers to a fresh LSDataService,
 * hosts it on a free local port and calls it through LSDataProxy over BasicHttpBinding. The
 * assertions compare what a handler received and what the proxy got back, covering nullable
 * fields, default arguments and a missing handler. Open hands back both the host and the proxy, so
 * nested using blocks dispose the proxy first and then the host.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using LSData;
using Xunit;

namespace LSData.Tests
{
  public class LSDataServiceTests
  {
    // Opens the service as a host program does, on a free port, and a proxy to it.
    static ServiceHost Open(LSDataService serviceIn, out LSDataProxy proxyOut)
    {
      // Port 0 lets the operating system pick a free port, and the listener is stopped at once so
      // the ServiceHost can bind that same port.
      var listener = new TcpListener(IPAddress.Loopback, 0);
      listener.Start();
      int port = ((IPEndPoint)listener.LocalEndpoint).Port;
      listener.Stop();
      var host = new ServiceHost(serviceIn, new Uri("http://localhost:" + port + "/"));
      host.AddServiceEndpoint(typeof(ILSData), new BasicHttpBinding(), LSDataService.Endpoint);
      host.Open();
      // BaseAddresses[0] ends in a slash, so appending the relative Endpoint gives the address the
      // endpoint listens on.
      proxyOut = new LSDataProxy(new BasicHttpBinding(), new EndpointAddress(host.BaseAddresses[0] + LSDataService.Endpoint));
      return host;
    }

    [Fact]
    public void ShowLayoutHackSetReachesHandlerAndGetReturnsIt()
    {
      var service = new LSDataService();
      HackShowLayoutItem kept = null;
      service.SetShowLayoutHackEvent += (sender, e) => kept = e.HackShowLayout;
      service.GetShowLayoutHackEvent += () => kept;
      LSDataProxy proxy;
      using (Open(service, out proxy))
      using (proxy)
      {
        proxy.SetShowLayoutHack(new HackShowLayoutItem(7, null, 3, false));
        // The handler has already run when the call returns, so kept holds the deserialized item,
        // and the null layoutID arrives as null.
        Assert.Equal(7u, kept.showID);
        Assert.Null(kept.layoutID);
        Assert.Equal(3u, kept.channelID);
        Assert.False(kept.online);

        // Replacing kept after the set shows that the get returns whatever the handler returns at
        // that moment, and the three-argument constructor leaves online null.
        kept = new HackShowLayoutItem(null, 5, 9);
        var back = proxy.GetShowLayoutHack();
        Assert.Null(back.showID);
        Assert.Equal(5u, back.layoutID);
        Assert.Equal(9u, back.channelID);
        Assert.Null(back.online);
      }
    }

    [Fact]
    public void TriggerLiteSwitchPassesCodeAndSecondsAndReturnsAnswer()
    {
      var service = new LSDataService();
      service.LiteSwitchTriggerEvent += (sender, e) => e.LiteSwitchCode + "/" + e.OverrideSwitchDuration;
      LSDataProxy proxy;
      using (Open(service, out proxy))
      using (proxy)
      {
        Assert.Equal("A1/30", proxy.TriggerLiteSwitch("A1", 30));
        // Omitting the seconds sends 0, so the handler builds "B2/0".
        Assert.Equal("B2/0", proxy.TriggerLiteSwitch("B2"));
      }
    }

    [Fact]
    public void GetPlayerStatusPassesMinutesAndReturnsStatusWithLogs()
    {
      var service = new LSDataService();
      var logTime = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc);
      service.GetPlayerStatusEvent += (sender, e) =>
      {
        var status = new PlayerStatus { CurrentPlayerState = "Playing " + e.MinutesOfLogsBack };
        status.Add(new PlayerLogItem(logTime, "started"));
        return status;
      };
      LSDataProxy proxy;
      using (Open(service, out proxy))
      using (proxy)
      {
        Assert.Equal("Playing 5", proxy.GetPlayerStatus(5).CurrentPlayerState);
        var status = proxy.GetPlayerStatus();
        // With no argument, the handler sees 10 minutes.
        Assert.Equal("Playing 10", status.CurrentPlayerState);
        var log = Assert.Single(status.PlayerLogs);
        // Comparing in UTC makes the check hold whatever Kind the DateTime carries after the round
        // trip.
        Assert.Equal(logTime, log.LogTime.ToUniversalTime());
        Assert.Equal("started", log.LogEntry);
      }
    }

    [Fact]
    public void OperationWithoutHandlerFaultsAndProxyStillAnswers()
    {
      var service = new LSDataService();
      service.LiteSwitchTriggerEvent += (sender, e) => "ok";
      LSDataProxy proxy;
      using (Open(service, out proxy))
      using (proxy)
      {
        // Only the lite switch event has a handler, and the test expects the get call to come back
        // as a fault whose detail names NullReferenceException.
        var fault = Assert.Throws<FaultException<ExceptionDetail>>(() => proxy.GetShowLayoutHack());
        Assert.Equal(typeof(NullReferenceException).FullName, fault.Detail.Type);
        // The fault leaves the proxy usable, so the next call on it still gets the handler's
        // answer.
        Assert.Equal("ok", proxy.TriggerLiteSwitch("C3"));
      }
    }
  }
}
