/*
 * Does the one-time application setup shared by every scene script that calls InitGUI. It creates
 * the Android bar, globals and topic-window layers and the UI fitter, registers a Unity logger,
 * keeps the screen awake, lets the app run in the background, and allocates the empty static
 * construct dictionaries. It also hooks Unity's log callback so the last 50 messages are kept in a
 * lock-guarded buffer, which GetLog turns into one text block. Calls after the first return at
 * once, so the static state set here stays in place across later scene loads.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using SYNETOR.Online2;
using SYNETOR.Online2.DTO;
using SYNETOR.Online2.Interfaces;
using SYNETOR.Online2.PokerInterfaces;
using Lanlavel.Base;
using Lanlavel.Net;
using UInt = System.UInt16;

using SYNETORData = SYNETOR.Online2.SYNETORData;
using TournamentSpecFilter = Lanlavel.Base.TreeMap<System.String, System.String>;

public class GlobalInit
{
	/// <summary>
	/// Set at the very start of the first InitGUI call, so every later call skips all setup.
	/// </summary>
	private static bool isInitialized;

	private static SYNETORGlobals globals;
	private static PosUiFitter uiFitter;
	private static PosUiTopicWindow topicWindow;

	/// <summary>
	/// These shared dictionaries are null until InitGUI runs; it then creates each of them empty
	/// exactly once.
	/// </summary>
	public static Dictionary<TimeSpan, Blind> blindConstruct;
	public static Dictionary<InstanceID<IPlayer>, TablePlayer> playerMapConstruct;
	public static Dictionary<InstanceID<IPlayer>, PokerTablePlayer> pokerPlayerMapConstruct;
	public static Dictionary<InstanceID<IPlayer>, RoundPlayer> roundMapConstruct;
	public static Dictionary<InstanceID<IPlayer>, RoundPokerPlayer> pokerRoundMapConstruct;
	public static Dictionary<InstanceID<IPlayer>, RoundTexasHoldemPlayer> pokerRoundTexasMapConstruct;
	public static Dictionary<string, PlayerEmail> emailConstruct;
	public static Dictionary<InstanceID<IPlayer>, TournamentRegistration> registrationMapConstruct;
	public static Dictionary<InstanceID<IPlayer>, PokerTournamentRegistration> pokerRegistrationMapConstruct;
	public static Dictionary<int, RoundTexasHoldemActionEntry> actionEntryConstruct;
	public static Dictionary<string, ImageDTO> imageMapConstruct;

    public static void InitGUI()
    {
		if (!isInitialized)
		{
			isInitialized = true;

			PosGuiLayers.CreateGUILayer<AndroidBar>("Android Bar", true);
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			Application.runInBackground = true;

			uiFitter = PosUiFitter.Create();

			Lanlavel.Base.Logger.Instances.Add(new UnityLogger());

			globals = PosGuiLayers.CreateGUILayer<SYNETORGlobals>("Globals");

			topicWindow = PosUiTopicWindow.Create();

			// some constructs
			blindConstruct = new Dictionary<TimeSpan, Blind>();
			playerMapConstruct = new Dictionary<InstanceID<IPlayer>, TablePlayer>();
			pokerPlayerMapConstruct = new Dictionary<InstanceID<IPlayer>, PokerTablePlayer>();
			roundMapConstruct = new Dictionary<InstanceID<IPlayer>, RoundPlayer>();
			pokerRoundMapConstruct = new Dictionary<InstanceID<IPlayer>, RoundPokerPlayer>();
			pokerRoundTexasMapConstruct = new Dictionary<InstanceID<IPlayer>, RoundTexasHoldemPlayer>();
			emailConstruct = new Dictionary<string, PlayerEmail>();
			registrationMapConstruct = new Dictionary<InstanceID<IPlayer>, TournamentRegistration>();
			pokerRegistrationMapConstruct = new Dictionary<InstanceID<IPlayer>, PokerTournamentRegistration>();
			actionEntryConstruct = new Dictionary<int, RoundTexasHoldemActionEntry>();
			imageMapConstruct = new Dictionary<string, ImageDTO>();

			// Subscribed last, so messages logged during the setup steps above are not captured in
			// the buffer.
			Application.logMessageReceived += HandleLog;
		}
    }

	public static PosUiTopicWindow GetTopicWindow()
	{
		return topicWindow;
	}

	struct ConsoleMessage
	{
		public readonly string message;
		public readonly string stackTrace;
		public readonly LogType type;

		public ConsoleMessage(string message, string stackTrace, LogType type)
		{
			this.message = message;
			this.stackTrace = stackTrace;
			this.type = type;
		}
	}
	/// <summary>
	/// Holds at most 50 recent messages. HandleLog and GetLog share it and touch it only while
	/// holding logLock.
	/// </summary>
	static List<ConsoleMessage> logEntries = new List<ConsoleMessage>();
	static object logLock = new object();
	private static void HandleLog(string message, string stackTrace, LogType type)
	{
		using (new Lock(logLock, false))
		{
			ConsoleMessage entry = new ConsoleMessage(message, stackTrace, type);
			logEntries.Add(entry);

			// Keeps the buffer at 50 entries: adding the 51st drops the oldest one at index 0.
			if (logEntries.Count > 50)
			{
				logEntries.RemoveAt(0);
			}
		}
	}

	/// <summary>
	/// Builds one string from the buffer: each message on its own line, then its stack trace when
	/// the type is anything but LogType.Log, then a blank line. For example, a Log "a" followed by
	/// an Error "b" with trace "t" gives "a\n\nb\nt\n\n".
	/// </summary>
	public static string GetLog()
	{
		using (new Lock(logLock, false))
		{
			string result = string.Empty;
			foreach (ConsoleMessage entry in logEntries)
			{
				result += entry.message + "\n";
				if (entry.type != LogType.Log)
				{
					result += entry.stackTrace + "\n";
				}
				result += "\n";
			}
			return result;
		}
	}
}
