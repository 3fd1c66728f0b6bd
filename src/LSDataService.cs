/*
 * Exposes a WCF service and a matching client proxy for showing and reading a show/layout/channel
 * selection, triggering a switch by code, and reading player state with recent log lines. The
 * proxy forwards each ILSData call over its channel. The service host turns each incoming call
 * into an event, so the hosting code supplies every result through its handlers. The data-contract
 * classes carry values across the wire, and the EventArgs classes wrap call arguments for the
 * handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Runtime.Serialization;

namespace LSData
{
  /// <summary>
  /// Each method forwards its arguments unchanged to the generated channel and returns whatever the
  /// remote service replies.
  /// </summary>
  public class LSDataProxy : ClientBase<ILSData>, ILSData
	{
    public LSDataProxy(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : base(binding, remoteAddress)
		{ }
	  /// <summary>
	  /// Takes an InstanceContext for duplex bindings, where the server can call back into the
	  /// client object.
	  /// </summary>
	  public LSDataProxy(InstanceContext callbackInstance, System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : base(callbackInstance, binding, remoteAddress)
	  { }
	  public void SetShowLayoutHack(HackShowLayoutItem hsliIn)
	  {
	    Channel.SetShowLayoutHack(hsliIn);
	  }
	  public HackShowLayoutItem GetShowLayoutHack()
	  {
	    return Channel.GetShowLayoutHack();
	  }
	  /// <summary>
	  /// The default of 0 applies only to callers of this proxy, since WCF does not send C# default
	  /// values as part of the contract.
	  /// </summary>
	  public string TriggerLiteSwitch(string switchCodeIn, int overrideSecondsToSwitchForIn = 0)
	  {
	    return Channel.TriggerLiteSwitch(switchCodeIn, overrideSecondsToSwitchForIn);
	  }
	  public PlayerStatus GetPlayerStatus(int numMinutesBackForLogsIn = 10)
	  {
	    return Channel.GetPlayerStatus(numMinutesBackForLogsIn);
	  }
  }

	/// <summary>
	/// Single instance mode means one LSDataService object serves all calls, so handlers attached
	/// to its events once apply to every client. Exception details are returned to callers as
	/// faults.
	/// </summary>
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, IncludeExceptionDetailInFaults = true)]
	public class LSDataService : ILSData
	{
		/// <summary>
		/// Endpoint name string shared with whoever hosts or connects to this service.
		/// </summary>
		public const string Endpoint = "LiteSwitch-ST";			// Use client proxy to access

		public delegate void SetShowLayoutHackEventHandler(object sender, HackShowLayoutEventArgs e);
		public event SetShowLayoutHackEventHandler SetShowLayoutHackEvent;
		/// <summary>
		/// A handler must be attached to SetShowLayoutHackEvent before the first call, because the
		/// event is invoked without a null check.
		/// </summary>
		public void SetShowLayoutHack(HackShowLayoutItem hsliFromClient)
		{
			SetShowLayoutHackEvent(this, new HackShowLayoutEventArgs(hsliFromClient));
		}

		public delegate HackShowLayoutItem GetShowLayoutHackEventHandler();
		public event GetShowLayoutHackEventHandler GetShowLayoutHackEvent;
		/// <summary>
		/// If several handlers are attached, the value from the last one invoked is returned to the
		/// client.
		/// </summary>
		public HackShowLayoutItem GetShowLayoutHack()
		{
			return GetShowLayoutHackEvent();
		}

		public delegate string LiteSwitchTriggerEventHandler(object sender, LiteSwitchEventArgs e);
		public event LiteSwitchTriggerEventHandler LiteSwitchTriggerEvent;
		/// <summary>
		/// Packs the code and override seconds into LiteSwitchEventArgs; the handler's string
		/// result goes back to the caller.
		/// </summary>
		public string TriggerLiteSwitch(string switchCode, int overrideSecondsToSwitchFor=0)
		{
			return LiteSwitchTriggerEvent(this, new LiteSwitchEventArgs(switchCode, overrideSecondsToSwitchFor));
		}

    public delegate PlayerStatus GetPlayerStatusEventHandler(object sender, PlayerStatusEventArgs e);
    public event GetPlayerStatusEventHandler GetPlayerStatusEvent;
    public PlayerStatus GetPlayerStatus(int numMinutesBackForLogs = 10)
    {
      return GetPlayerStatusEvent(this, new PlayerStatusEventArgs(numMinutesBackForLogs));
    }
	}

  /// <summary>
  /// Every field is nullable, so a sender can leave any of the four values unset.
  /// </summary>
  [DataContract]
  public class HackShowLayoutItem
  {
    [DataMember]
    public uint? showID { get; set; }
    [DataMember]
    public uint? layoutID { get; set; }
    [DataMember]
    public uint? channelID { get; set; }
    [DataMember]
    public bool? online { get; set; }
    public HackShowLayoutItem() { }
    public HackShowLayoutItem(uint? showIDin, uint? layoutIDin, uint? channelIDIn, bool? onlineIn = null)
    {
      showID = showIDin;
      layoutID = layoutIDin;
      channelID = channelIDIn;
      online = onlineIn;
    }
  }

  public class HackShowLayoutEventArgs : EventArgs
  {
    public HackShowLayoutItem HackShowLayout { get; set; }
    public HackShowLayoutEventArgs() { }
    public HackShowLayoutEventArgs(HackShowLayoutItem hsliIn)
    {
      HackShowLayout = hsliIn;
    }
  }

  [DataContract]
  public class PlayerStatus
  {
    [DataMember]
    public string CurrentPlayerState { get; set; }
    [DataMember]
    public List<PlayerLogItem> PlayerLogs { get; set; }
    /// <summary>
    /// Starts with an empty list so Add works on a newly constructed status.
    /// </summary>
    public PlayerStatus()
    {
      PlayerLogs = new List<PlayerLogItem>();
    }
    public void Add(PlayerLogItem playerLogItemIn)
    {
      PlayerLogs.Add(playerLogItemIn);
    }
  }

  [DataContract]
  public class PlayerLogItem
  {
    [DataMember]
    public DateTime LogTime { get; set; }
    [DataMember]
    public string LogEntry { get; set; }
    public PlayerLogItem() { }
    public PlayerLogItem(DateTime logTimeIn, string logEntryIn)
    {
      LogTime = logTimeIn;
      LogEntry = logEntryIn;
    }
  }

  public class PlayerStatusEventArgs : EventArgs
  {
    /// <summary>
    /// Carries how many minutes of log history the GetPlayerStatus handler should include, 10
    /// unless the caller passes another value.
    /// </summary>
    public int MinutesOfLogsBack { get; set; }
    public PlayerStatusEventArgs(int minutesOfLogsBackIn = 10)
    {
      MinutesOfLogsBack = minutesOfLogsBackIn;
    }
  }

  public class LiteSwitchEventArgs : EventArgs
  {
    public string LiteSwitchCode { get; set; }
    public int OverrideSwitchDuration { get; set; }
    public LiteSwitchEventArgs(string liteSwitchCodeIn, int overrideSwitchDurationIn = 0)
    {
      LiteSwitchCode = liteSwitchCodeIn;
      OverrideSwitchDuration = overrideSwitchDurationIn;
    }
  }

	[ServiceContract()]
	public interface ILSData
	{
		[OperationContract()]
		void SetShowLayoutHack(HackShowLayoutItem hsli);
		[OperationContract()]
		HackShowLayoutItem GetShowLayoutHack();

		[OperationContract()]
		string TriggerLiteSwitch(string switchCode, int overrideSecondsToSwitchFor=0);

    [OperationContract()]
    PlayerStatus GetPlayerStatus(int numMinutesBackForLogs = 10);
	}

	/// <summary>
	/// StatusChanged is one-way, so the server does not wait for the client to process it.
	/// </summary>
	public interface ILSCallback
	{
		[OperationContract(IsOneWay = true)]
		void StatusChanged(int? showId, int? layoutId, int? channelId, bool? isOnline, string status);
	}

	/// <summary>
	/// Holds the same five values that StatusChanged receives, as settable properties.
	/// </summary>
	public class StatusUpdateEventArgs : EventArgs
	{
		public int? ShowId { get; set; }
		public int? LayoutId { get; set; }
		public int? ChannelId { get; set; }
		public bool? IsOnline { get; set; }
		public string Status { get; set; }
	}

}
