using System;
using Drakkar;
using Example;
using UnityEngine;
using Xunit;

public class MultiplayerTests : IDisposable
{
	public void Dispose()
	{
		Player.Multiplayer = Player.Connected = Player.GCMultiplayer = Player.isServer = false;
		Player.LocalPlayer = 0;
		Player.RemotePlayer = 1;
		PlayGameServices.localPlayer.name = string.Empty;
	}

	/// <summary>
	/// The main menu with a new save; with race, this side then starts a match, stays its server
	/// against "Cid", gets the other's look and confirms track 1 (the client's race would start
	/// through the map message).
	/// </summary>
	static void Reset(bool race)
	{
		Play.NewSave("mp");
		for (int i = 0; i < 8; i++)
			Player.Tutorials[i] = true;
		Player.LocalPlayer = 0;
		Player.RemotePlayer = 1;
		GPGMultiplayer.sentMessages.Clear();
		PlayGameServices.localPlayer.name = "Bea";
		Engine.LoadLevel(Scenes.MainMenu);
		Engine.Frame();
		if (!race) return;
		Host.Run("tap Multiplayer");
		Host.Run("peer connect");
		Host.Run("peer server Cid");
		Host.Run("peer look");
		Engine.Frame();
		Play.Confirm("tap Track1");
	}

	/// <summary>The last message this side sent, delivered back as the other device's.</summary>
	static byte[] Deliver()
	{
		byte[] m = GPGMultiplayer.sentMessages[GPGMultiplayer.sentMessages.Count - 1].Value;
		GPGMultiplayerManager.RaiseRealTimeMessageReceived("other", m);
		return m;
	}

	[Fact]
	public void NotSignedInTheMatchIsAnAnnouncedLanServerThatBackCloses()
	{
		Reset(false);
		UDPServer.ServerName = null;
		Host.Run("tap Multiplayer");
		Assert.True(Network.isServer);
		Assert.Equal("MR_Server", UDPServer.ServerName);
		Assert.Equal("multiplayer", UDPServer.ServerType);
		Assert.True(Player.isServer && !Player.ClientReady);
		Engine.Frames(30);
		Assert.False(MainMenu_SC.instance.LevelGroup.activeSelf || D_DrakkarGUI.Table["MainMenu"].Focus);
		Host.Run("key escape");
		Assert.False(Network.isServer || Player.Multiplayer);
		Assert.True(D_DrakkarGUI.Table["MainMenu"].Focus);
	}

	[Fact]
	public void TheLaterNameStaysServerAndTheClientGetsTheLooksAndTheMap()
	{
		Reset(false);
		MainMenu_SC mm = MainMenu_SC.instance;
		// A declined invitation starts no match.
		GPGMultiplayerManager.RaiseInvitationInboxCompleted(false);
		Assert.False(Player.Multiplayer || Player.GCMultiplayer);
		Host.Run("tap Multiplayer");
		GPGMultiplayerManager.RaiseRoomConnected(new GPGRoom(), GPGRoomUpdateStatus.OK);
		byte[] claim = Deliver();
		Assert.Equal((byte)MSG_OPCODES.MPImTheServer, claim[0]);
		Assert.Equal("Bea", mm.ExtractMessageParams(ref claim));
		// A name longer than a message holds goes out cut to it.
		mm.MPSendMessage("MPImTheServer", new string('é', 60));
		byte[] cut = GPGMultiplayer.sentMessages[GPGMultiplayer.sentMessages.Count - 1].Value;
		Assert.Equal(new string('é', 54), mm.ExtractMessageParams(ref cut));

		// Against "Cid" this side stays the server and picks the track; against "Abe" it is the client.
		mm.MPSendMessage("MPImTheServer", "Cid");
		Deliver();
		Engine.Frame();
		Assert.True(Player.isServer && D_DrakkarGUI.Table["SelectLevelGUI"].gameObject.activeInHierarchy);
		mm.MPSendMessage("MPImTheServer", "Abe");
		Deliver();
		Engine.Frame();
		Assert.False(Player.isServer);
		Assert.True(CustomizeCar.instance.gui.gameObject.activeInHierarchy);

		Host.Run("tap Confirm");
		Assert.Equal(1, Player.LocalPlayer);
		Player.OtherPlayerCustom = default(Customization_Set);
		Deliver();
		// The other side's runners: only their messages, read on a frame, give this side the looks.
		Host.Run("peer runners");
		Assert.Null(Player.RunnersCustom[2].Name);
		mm.MP_LoadMap(4);
		Deliver();
		Engine.Frame();
		Assert.Equal(Player.SaveGame.Customization, Player.OtherPlayerCustom);
		Assert.Equal("Player2", Player.OtherPlayerCustom.Name);
		Customization_Set runner = Player.SaveGame.Customization;
		runner.Name = "Runner3";
		Assert.Equal(runner, Player.RunnersCustom[2]);
		Assert.Equal(4, Player.SaveGame.CurrentLevel);
		Assert.Equal("Moon", Application.loadedLevelName);
	}

	[Fact]
	public void RaceMessagesReachTheOtherSideAndADisconnectionReturnsToTheMenu()
	{
		Reset(true);
		GameManager_SC gm = GameManager_SC.instance;
		Engine.Frames(60);
		Assert.Equal((byte)MSG_OPCODES_RACE.MPReadyForRace, Deliver()[0]);
		Engine.Frames(220);
		Assert.Equal((byte)GameManager_SM.STATES.RUN, gm.machine.current_state);

		// Car states go out each few frames, and come back in as bytes.
		int sent = GPGMultiplayer.sentMessages.Count;
		Engine.Frames(30);
		Assert.True(GPGMultiplayer.sentMessages.Count - sent >= 9);
		Assert.Equal(GameManager_SC.CAR_DATA_BUFFER_SIZE * 5, gm.SerializeAllCars().Split(',').Length);
		gm.MP_UpdateAllCars();
		Deliver();
		gm.MP_UpdateCar();
		Deliver();
		float s2 = Car_SC.Cars[2].steering, s4 = Car_SC.Cars[4].steering;
		Car_SC.Cars[2].steering = Car_SC.Cars[4].steering = 9f;
		gm.MP_PlayBonus(0, ROAD_BONUS.SHIELD);
		Deliver();
		gm.MP_Taunt(3);
		Deliver();
		Player.LocalPlayer = 1;
		gm.MP_Finished();
		Player.LocalPlayer = 0;
		Deliver();
		gm.ProcessGPGMessages();
		Assert.Equal(s2, Car_SC.Cars[2].steering);
		Assert.Equal(s4, Car_SC.Cars[4].steering);
		Assert.True(Car_SC.Cars[0].currentShieldActive);
		Assert.True(Car_SC.Cars[1].MonkeyAnim["Taunt4"].enabled);
		Assert.True(Player.OtherCarFinished);

		// The other side's pause menu pauses and resumes this one.
		gm.MP_Pause();
		Deliver();
		Engine.Frame();
		Assert.Equal(0f, Time.timeScale);
		gm.MP_Unpause();
		Deliver();
		Engine.Frame();
		Assert.Equal((byte)GameManager_SM.STATES.RUN, gm.machine.current_state);

		GPGMultiplayerManager.RaiseDisconnectedFromRoom();
		Host.Run("tap Yes");
		Engine.Frame();
		Assert.Equal(Scenes.MainMenu, Application.loadedLevelName);
		Assert.False(Player.Multiplayer || Player.Connected);
	}
}
