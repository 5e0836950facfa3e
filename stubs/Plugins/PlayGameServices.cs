// Stand-in for the Play Game Services plugin: the player is never signed in, achievements unlocked
// and leaderboards shown are recorded, multiplayer has no other players (messages sent are
// recorded), and the host or a test can raise the managers' events.
using System;
using System.Collections.Generic;

public enum GPGToastPlacement { TOP }

public enum GPGRoomUpdateStatus { OK }

public class GPGPlayerInfo
{
	public string name = string.Empty;
}

public class GPGRoom
{
}

public class PlayGameServices
{
	/// <summary>What getLocalPlayerInfo answers; a test may give the local player a name.</summary>
	public static GPGPlayerInfo localPlayer = new GPGPlayerInfo();
	public static int leaderboardsShown;

	public static bool isSignedIn() { return false; }

	public static void authenticate() { GPGManager.RaiseAuthenticationFailed("not signed in"); }

	public static GPGPlayerInfo getLocalPlayerInfo() { return localPlayer; }

	public static void setWelcomeBackToastSettings(GPGToastPlacement placement, int offset) { }

	public static void unlockAchievement(string achievementId, bool showsCompletionNotification) { }

	public static void showLeaderboards() { leaderboardsShown++; }
}

public class GPGManager
{
	public static event Action<string> authenticationSucceededEvent;
	public static event Action<string> authenticationFailedEvent;

	public static void RaiseAuthenticationFailed(string error) { if (authenticationFailedEvent != null) authenticationFailedEvent(error); }
}

public class GPGMultiplayerManager
{
	public static event Action<string> onInvitationReceivedEvent;
	public static event Action<bool> onInvitationInboxCompletedEvent;
	public static event Action<GPGRoom, GPGRoomUpdateStatus> onRoomConnectedEvent;
	public static event Action onDisconnectedFromRoomEvent;
	public static event Action onLeftRoomEvent;
	public static event Action<string, byte[]> onRealTimeMessageReceivedEvent;

	public static void RaiseInvitationReceived(string invitationId) { if (onInvitationReceivedEvent != null) onInvitationReceivedEvent(invitationId); }
	public static void RaiseInvitationInboxCompleted(bool joined) { if (onInvitationInboxCompletedEvent != null) onInvitationInboxCompletedEvent(joined); }
	public static void RaiseRoomConnected(GPGRoom room, GPGRoomUpdateStatus status) { if (onRoomConnectedEvent != null) onRoomConnectedEvent(room, status); }
	public static void RaiseDisconnectedFromRoom() { if (onDisconnectedFromRoomEvent != null) onDisconnectedFromRoomEvent(); }
	public static void RaiseLeftRoom() { if (onLeftRoomEvent != null) onLeftRoomEvent(); }
	public static void RaiseRealTimeMessageReceived(string senderId, byte[] data) { if (onRealTimeMessageReceivedEvent != null) onRealTimeMessageReceivedEvent(senderId, data); }
}

public class GPGMultiplayer
{
	/// <summary>Copies of the messages sent, each with whether it was sent reliably.</summary>
	public static readonly List<KeyValuePair<bool, byte[]>> sentMessages = new List<KeyValuePair<bool, byte[]>>();

	public static void showPlayerSelector(int minOpponents, int maxOpponents) { }
	public static void showInvitationInbox() { }
	public static void leaveRoom() { }
	public static void sendReliableRealtimeMessageToAll(byte[] message) { sentMessages.Add(new KeyValuePair<bool, byte[]>(true, (byte[])message.Clone())); }
	public static void sendUnreliableRealtimeMessageToAll(byte[] message) { sentMessages.Add(new KeyValuePair<bool, byte[]>(false, (byte[])message.Clone())); }
}
