/*
 * Runs the live race: it sets up the shared car arrays and the network hooks, draws the race HUD,
 * handles pause, camera and taunt input, and keeps race order. In multiplayer the host and the
 * other peer each own half of the six car slots. A periodic update serializes the owned slots and
 * sends them. The receiving side blends those values into its own copies of the same cars. Traffic
 * goes through Unity RPCs, which are called by method name, or through GPG real-time rooms, where
 * the method name becomes a one-byte opcode. GPG messages are queued when they arrive and handled
 * later by ProcessGPGMessages.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using Drakkar;
using System.Collections.Generic;
using System;
//-------------------------------------------------------------------------------------------------------------------------
/*													GAME MANAGER
 * 
 *	Questo script controlla lo stato del gioco attivo (corsa, finale).
 *	E' la classe piu' importante del gioco, chiama e controlla tutti i componenti necessari per la corsa.
*/
//-------------------------------------------------------------------------------------------------------------------------
public class GameManager_SC : State_Controller
{

	/// <summary>
	/// How often the ready-for-race notice is repeated, in seconds; the counter that uses it is
	/// remoteNotificationCounter.
	/// </summary>
	public const float READY_FOR_RACE_NOTIFICATION_RATE = 1.0f;
	/// <summary>
	/// Seconds between car-state sends on a non-WiFi link. The serializers also use this value as
	/// the look-ahead time when they project each car's position forward.
	/// </summary>
	public const float MULTIPLAYER_CLIENT_UPDATE_RATE = 0.030f;
	public const float MULTIPLAYER_CLIENT_WIFI_UPDATE_RATE = 0.010f;
	/// <summary>
	/// Blend factor used when applying received float positions: each message moves a car 15% of
	/// the way to the reported point.
	/// </summary>
	public const float MULTIPLAYER_POSITION_DAMPENING = 0.150f;
	/// <summary>
	/// Number of ints per car in the integer-encoded string format: position x,y,z, Euler x,y,z,
	/// wheel speed and steering.
	/// </summary>
	public const int CAR_DATA_BUFFER_SIZE = 8;

    /// <summary>
    /// Multiplier from WheelSet.Velocity to the speed number shown on the HUD.
    /// </summary>
    public const float SPEED_UNIT = 7.15f;

	/// <summary>
	/// Singleton set in SC_Awake. The static GPG byte handlers reach the serializers through it.
	/// </summary>
	public static GameManager_SC instance;

	public static System.Action LowEngine;
	public static System.Action PauseSounds;
	public static System.Action ResumeSounds;
	public static System.Action VolumeSounds;

	public static string MainMenuLevel = "Main Menu";
	public static int CarsNumber = 6;

	/// <summary>
	/// Maps each MSG_OPCODES_RACE member name to its numeric value, so a method name can travel
	/// over GPG as a single byte. PopulateOpCodes fills it.
	/// </summary>
	internal Dictionary<string, byte> MsgOpCodes = new Dictionary<string, byte>();

	/// <summary>
	/// Scratch pair of [player slot, ROAD_BONUS value], used both to send and to receive bonuses.
	/// </summary>
	private int[] bonusBuffer = new int[2];
	/// <summary>
	/// Holds three cars of 8 encoded ints each (24). It is reused on every call, so a returned
	/// string or array must be sent before the next serialize call overwrites it.
	/// </summary>
	private int[] communicationBuffer = new int[CAR_DATA_BUFFER_SIZE * 3];
	/// <summary>
	/// Single-car integer buffer; SerializeCar fills the first nine entries.
	/// </summary>
	private int[] shortCommunicationBuffer = new int[10];
	/// <summary>
	/// Three cars of 10 floats each (30): position, Euler angles, velocity and steering.
	/// </summary>
	private float[] communicationBufferFloat = new float[30];
	private byte[] communicationBufferByte = new byte[120];
	/// <summary>
	/// GPG car packet. Byte 0 holds the opcode, byte 1 is left unused, and bytes 2 to 121 hold the
	/// 30 floats at 4 bytes each, which is 120 bytes.
	/// </summary>
	private byte[] communicationBufferByteGPG = new byte[122];
	/// <summary>
	/// GPG messages wait here from the receive event until ProcessGPGMessages drains them in
	/// arrival order.
	/// </summary>
	private Queue<byte[]> MsgQueue = new Queue<byte[]>(100);
	/// <summary>
	/// Two-byte GPG packet for messages without parameters: the opcode and a zero parameter length.
	/// </summary>
	private byte[] justOP = new byte[2];
	/// <summary>
	/// GPG packet for messages with a string parameter: opcode, UTF-8 length, then up to 108 bytes
	/// of text. It is shared across sends.
	/// </summary>
	private byte[] parameterOP = new byte[110];


	internal DrakkarSprite s_Missile;
	internal DrakkarSprite s_Shock;
	internal DrakkarSprite s_Shield;
	internal DrakkarSprite s_Ammo;
	internal DrakkarSprite s_XButton;
	internal DrakkarSprite s_YButton;
	internal DrakkarSprite s_2P_Arrow;
	internal DrakkarSprite s_Camera;
	internal DrakkarSprite s_Highlighter;
	internal DrakkarSprite s_Taunt;
	internal DrakkarSprite s_AButton;

	/// <summary>
	/// Left and right ends of the track progress bar; UpdateCarGUI takes their x distance as the
	/// bar's full width.
	/// </summary>
	internal DrakkarSprite s_PistaSX;
	internal DrakkarSprite s_PistaDX;
	internal DrakkarSprite s_PistaFill;
	internal DrakkarSprite s_PistaPosition;

	internal DrakkarSprite s_Speed;
	internal DrakkarSprite s_Time;
	internal DrakkarSprite s_GetReady;
	internal DrakkarSprite s_Go;
	internal DrakkarSprite s_Position;

	internal DrakkarSprite s_Th;
	internal DrakkarSprite s_Pause;

	internal DrakkarSprite s_PauseQuit;
	internal DrakkarSprite s_PauseRetry;
	internal DrakkarSprite s_PauseOptions;
	internal DrakkarSprite s_PauseAchievements;

	internal DrakkarSprite s_TutTitle;
	internal DrakkarSprite s_TutText;
	internal DrakkarSprite s_TutTouch;
	internal DrakkarSprite s_Signal;
	internal Animation _guiAnimation;

	public SoundFX ButtonClick;

	/// <summary>
	/// Reused for the race clock so the HUD text is rebuilt without allocating; s_Time's textbox
	/// points at this same instance.
	/// </summary>
	private StringBuilder stringB;
	
	/// <summary>
	/// Scratch vector shared by the deserializers and Set2PArrow; each of them overwrites all the
	/// components it reads.
	/// </summary>
	private Vector3 v3;
	
	internal List<Missile> ActiveMissiles;

	internal float RaceTime;

	internal ParticleSystem Fireworks1;
	internal ParticleSystem Fireworks2;

	internal NetworkView NView;
	internal AudioManager audioM;
	/// <summary>
	/// Seconds added up since the last car-state send; MultiplayerClientUpdate resets it.
	/// </summary>
	private float clientUpdateTime;

	internal bool showingTutorial;

	internal bool RemotePlayerReady;
	internal float remoteNotificationCounter;

	/// <summary>
	/// Set when the peer sends MPUnpause; it is read outside these methods.
	/// </summary>
	internal bool unpause;
	internal bool multiplayerResumeShow;

	internal float tutorialTime;

	internal bool Iquitted;

	/// <summary>
	/// Seconds left of the red hit flash. The same value drives its alpha in UpdateCarGUI.
	/// </summary>
	internal float hitVFXDuration;

	/// <summary>
	/// Sets up the singleton and the car arrays before anything reads them, and subscribes to the
	/// GPG events that OnDestroy removes again.
	/// </summary>
	protected override void SC_Awake()
	{
		instance = this;
		// Both arrays are sized from CarsNumber. The serializers' fixed slot sets (0,2,3 and
		// 1,4,5) expect at least six slots.
		Car_SC.Cars = new Car_SC[CarsNumber];
		Car_SC.SortedCars = new Car_SC[CarsNumber];
		
		DrakkarJoypad.StartCheckingForController(this, this);
		
		audioM = new AudioManager(gameObject, 2);
		
		// Capacity 10 covers the eight-character "mm:ss:cc" clock that GetTimeString2 writes.
		stringB = new StringBuilder(string.Empty);
		stringB.EnsureCapacity(10);

		Shader.WarmupAllShaders();

		GPGMultiplayerManager.onDisconnectedFromRoomEvent += OnDisconnectionFromRoom;
		GPGMultiplayerManager.onLeftRoomEvent += OnDisconnectionFromRoom;
		GPGMultiplayerManager.onRealTimeMessageReceivedEvent += OnRealTimeMessageReceived;
		// Has to run before any GPG send, because GetOpCode looks names up in this table and
		// returns 0 for a name it cannot find.
		PopulateOpCodes();
	}

	/// <summary>
	/// Removes the three handlers added in SC_Awake, so a destroyed manager no longer gets GPG
	/// callbacks.
	/// </summary>
	void OnDestroy()
	{
		GPGMultiplayerManager.onDisconnectedFromRoomEvent -= OnDisconnectionFromRoom;
		GPGMultiplayerManager.onLeftRoomEvent -= OnDisconnectionFromRoom;
		GPGMultiplayerManager.onRealTimeMessageReceivedEvent -= OnRealTimeMessageReceived;
	}

	/// <summary>
	/// The Connected guard means a repeated callback sends "disconnected" only once. All
	/// multiplayer flags are cleared so that later send calls return early.
	/// </summary>
	private void GCPlayerDisconnected(string id)
	{
		if (Player.Connected)
		{
				Player.Connected = false;
				Player.Multiplayer = false;
				Player.GCMultiplayer = false;
			Player.WifiMultiplayer = false;
				DDebug.Log("Disconnessione GAMECENTER!");
			Get_Msg("disconnected", this);
		}
	}

	/// <summary>
	/// Sends this peer's cars at a fixed rate. The host sends slots 0, 2 and 3, and the other peer
	/// sends 1, 4 and 5.
	/// </summary>
	public void MultiplayerClientUpdate()
	{
		if (!Player.Multiplayer || !Player.Connected || DrakkarTime.Pause)
		{
			return;
		}

		// Both player cars must exist, since the send paths read from them.
		if(!Car_SC.Cars[0] || !Car_SC.Cars[1]) return;

		// Sending stops once both player cars have finished.
		if( Car_SC.Cars[0].finished && Car_SC.Cars[1].finished )
		{
			return;
		}

		// The interval is shorter on WiFi. On the frame that sends, the accumulator is reset and
		// that frame's deltaTime is not added. So at 60 fps (0.0167 s per frame) with the WiFi
		// rate of 0.010, frame 1 builds up 0.0167 and frame 2 sends: one send every other frame.
		if( clientUpdateTime >= (Player.WifiMultiplayer ? MULTIPLAYER_CLIENT_WIFI_UPDATE_RATE : MULTIPLAYER_CLIENT_UPDATE_RATE) )
		{
			clientUpdateTime = 0.0f;
			if (Player.isServer)
			{
				MP_UpdateAllCars();
			}
			else
			{
				MP_UpdateCar();
			}
		}
		else
		{
			clientUpdateTime += Time.deltaTime;
		}
	}

    /// <summary>
    /// The taunt index travels as decimal text. MPTaunt on the other side checks it against
    /// Car_SC.Taunts.
    /// </summary>
    public void MP_Taunt(int p)
    {
        MPSendMessage("MPTaunt", p.ToString(), true);
    }

	public void MP_ReadyForRace()
	{
		MPSendMessage("MPReadyForRace", true);
	}

	/// <summary>
	/// Without GPG the float array goes out as an RPC; with GPG the 122-byte packet is used. Both
	/// are sent unreliably, so a lost update is simply replaced by the next one.
	/// </summary>
	public void MP_UpdateAllCars()
	{
		if( !Player.GCMultiplayer )
		{
			MPSendMessage("MPAllCarsF", SerializeServerCarsFloat(), false);
		}
		else
		{
			MPSendMessage("MPAllCarsFByte", SerializeServerCarsByte(), false);
		}
	}

	public void MP_UpdateCar()
	{
		if( !Player.GCMultiplayer )
		{
			MPSendMessage("MPCarF", SerializeClientCarsFloat(), false);
		}
		else
		{
			MPSendMessage("MPCarFByte", SerializeClientCarsByte(), false);
		}
	}

    /// <summary>
    /// Only the local player's own bonus is broadcast, so each side announces just the bonuses of
    /// its own car.
    /// </summary>
    public void MP_PlayBonus(int player , ROAD_BONUS b)
    {
        if (!Player.Multiplayer) return;
		if (Player.LocalPlayer != player) return;

        bonusBuffer[0] = player;
        bonusBuffer[1] = (int) (b);

        MPSendMessage("MPBonus", IntArray.ToString(bonusBuffer), true);
    }

	public void MP_Pause()
	{
		MPSendMessage("MPPause", true);
	}

	public void MP_Unpause()
	{
		MPSendMessage("MPUnpause", true);
	}

	/// <summary>
	/// Sends the local slot index; the receiver ignores a notice that carries its own index.
	/// </summary>
	public void MP_Finished()
	{
		MPSendMessage("MPFinished", Player.LocalPlayer.ToString(), true);
	}

	public void MP_LoadMap(int level)
	{
		MPSendMessage("MPLoadMap", level.ToString(), true);
	}

	public void MP_GoToMenu()
	{
		MPSendMessage("MPMenu", true);
	}

	[RPC] private void GCDisconnected()
	{
		OnDisconnectionFromRoom();
	}

    /// <summary>
    /// Convert.ToInt32 throws on non-numeric text. A parsed value outside 0 to Taunts.Length-1 is
    /// dropped, so it never indexes the taunt list.
    /// </summary>
    [RPC] private void MPTaunt(string par)
    {
        int taunt = Convert.ToInt32(par.Trim(), 10);
        if (taunt < 0 || taunt >= Car_SC.Taunts.Length) return;
        Car_SC.Cars[Player.RemotePlayer].Params.P1 = taunt;
        Car_SC.Cars[Player.RemotePlayer].Get_Msg("taunt", this);
    }

	/// <summary>
	/// Clears the pause before unloading so the loading flow runs at normal time; CleanUp empties
	/// the spawner and sequencer before the menu loads.
	/// </summary>
	[RPC] private void MPMenu()
	{
		DrakkarTime.SetPause( false );
		Player.SendToLevelSelect = true;
		Player.LoadLevelFromPlayer = false;
		CleanUp();
		LoadingManager.Show(MainMenuLevel);
	}

	/// <summary>
	/// The received track number is stored in the save data first, because the map name to load is
	/// taken from it.
	/// </summary>
	[RPC] private void MPLoadMap(string par)
	{
		Player.SaveGame.CurrentLevel = Convert.ToInt32(par.Trim(), 10);
		Player.LoadLevelFromPlayer = true;
		CleanUp();
		LoadingManager.Show(ResourcesList.GetMapNameFromTrack(Player.SaveGame.CurrentLevel));
	}

	[RPC] private void MPFinished(string par)
	{
		// An echo of this peer's own finish notice is ignored.
		if(Player.LocalPlayer == Convert.ToInt32(par)) return;
		Debug.Log( Player.LocalPlayer + " received a FINISH");
		Player.OtherCarFinished = true;
	}

	[RPC] private void MPPause()
	{
		Get_Msg("pause", this);
	}

	[RPC] private void MPUnpause()
	{
		unpause = true;
	}

	/// <summary>
	/// Applies the remote side's bonus to the reported car slot. A bonus value not listed in the
	/// switch is only logged.
	/// </summary>
	[RPC] private void MPBonus(string par)
	{
		IntArray.FromString(par, ref bonusBuffer);

		// This check runs after parsing because IntArray.FromString receives the buffer by ref.
		if (bonusBuffer == null || bonusBuffer.Length < 2) return;
		if (Car_SC.Cars == null || bonusBuffer[0] < 0 || bonusBuffer[0] >= Car_SC.Cars.Length) return;

		switch((ROAD_BONUS)bonusBuffer[1])
		{
			case ROAD_BONUS.SHIELD: Car_SC.Cars[bonusBuffer[0]].DoShield(); break;
			case ROAD_BONUS.MISSILE: Car_SC.Cars[bonusBuffer[0]].DoMissile(); break;
			case ROAD_BONUS.WAVE: Car_SC.Cars[bonusBuffer[0]].DoWave(); break;
		}
		
		DDebug.Log("Player " + bonusBuffer[0] + " -->" + (ROAD_BONUS)bonusBuffer[1]);
	}

	[RPC] private void MPReadyForRace()
	{
		RemotePlayerReady = true;
	}

	[RPC] private void MPAllCars(string par)
	{
		DeserializeServerCars(par);
	}

	[RPC] private void MPAllCarsF(float[] par)
	{
		DeserializeServerCarsFloat(par);
	}

	/// <summary>
	/// Static, so the GPG dispatcher can call it; it forwards to the singleton.
	/// </summary>
	static private void MPAllCarsFByte(byte[] par)
	{
		instance.DeserializeServerCarsByte(par);
	}
	
	[RPC] private void MPCar(string par)
	{
		DeserializeClientCars(par);
	}

	[RPC] private void MPCarF(float[] par)
	{
		DeserializeClientCarsFloat(par);
	}

	static public void MPCarFByte(byte[] par)
	{
		instance.DeserializeClientCarsByte(par);
	}

	/// <summary>
	/// Messages without parameters. Over GPG the name becomes an opcode byte, and byte 1 of justOP
	/// is never written, so it stays 0, meaning no parameters. Over Unity networking the name is
	/// invoked as an RPC on the other peers, and only when a connection exists.
	/// </summary>
	public void MPSendMessage(string msg, bool rely)
	{
		if (!Player.Connected) return;
		if (Player.GCMultiplayer)
		{
			justOP[0] = GetOpCode(msg);
			if(rely)
			{
				GPGMultiplayer.sendReliableRealtimeMessageToAll( justOP );
			}
			else
			{
				GPGMultiplayer.sendUnreliableRealtimeMessageToAll( justOP );
			}
		}
		else
		{
			if (Network.connections.Length > 0) NView.RPC(msg, RPCMode.Others);
		}
	}

	public void MPSendMessage(string msg, string par, bool rely)
	{
		if (!Player.Connected) return;
		if (Player.GCMultiplayer)
		{
			parameterOP[0] = GetOpCode(msg);
			// Writes the UTF-8 length into byte 1 and the text from byte 2; the whole 110-byte
			// array is sent, and the receiver reads only the stated length.
			FillParamsBytes(ref parameterOP, par);
			if(rely)
			{
				GPGMultiplayer.sendReliableRealtimeMessageToAll( parameterOP );
			}
			else
			{
				GPGMultiplayer.sendUnreliableRealtimeMessageToAll( parameterOP );
			}
		}
		else
		{
			if (Network.connections.Length > 0) NView.RPC(msg, RPCMode.Others, par);
		}
	}

	public void MPSendMessage(string msg, float[] par, bool rely)
	{
		if (!Player.Connected) return;
		if (Player.GCMultiplayer)
		{
		}
		else
		{
			if (Network.connections.Length > 0) NView.RPC(msg, RPCMode.Others, par);
		}
	}

	/// <summary>
	/// Sends only over GPG. The caller's array must keep bytes 0 and 1 free, because byte 0 is
	/// overwritten with the opcode here.
	/// </summary>
	public void MPSendMessage(string msg, byte[] par, bool rely)
	{
		if (!Player.Connected) return;
		if (Player.GCMultiplayer)
		{
			par[0] = GetOpCode(msg);
			if(rely)
			{
				GPGMultiplayer.sendReliableRealtimeMessageToAll( par );
			}
			else
			{
				GPGMultiplayer.sendUnreliableRealtimeMessageToAll( par );
			}
		}
	}

	public void MPSendMessageAll(string msg, string par)
	{
		if (!Player.Connected) return;
		if (Player.GCMultiplayer)
		{
		}
		else
		{
			NView.RPC(msg, RPCMode.All, par);
		}
	}

	/// <summary>
	/// On GPG the peer is told before leaveRoom is called, so that the notice goes out while this
	/// side is still in the room.
	/// </summary>
	public void Disconnect()
	{
		if (!Player.Connected) return;
		if (!Player.GCMultiplayer)
		{
			Network.Disconnect();
		}
		else
		{
			DDebug.Log("Disconnessione dal Match");
			MPSendMessage("GCDisconnected", true);
			GPGMultiplayer.leaveRoom();
		}
	}

	/// <summary>
	/// Drops any earlier session, then listens for a single client on port 25500 without NAT
	/// punchthrough, and marks this side as host with the client not yet ready.
	/// </summary>
	public void StartLANServer()
	{
		Network.Disconnect();
		Network.incomingPassword = "<LAN_SERVER_PASSWORD>";
		Network.InitializeServer(1, 25500, false);
		Player.isServer = true;
		Player.ClientReady = false;
	}

	void OnServerInitialized()
	{
		DDebug.Log("Server Inizializzato");
		UDPServer.Create("MR_Server" , "multiplayer");

	}

	void OnPlayerConnected(NetworkPlayer player)
	{	
			Player.Connected = true;
			DDebug.Log(player.ipAddress + " connesso!");
			
	}

	/// <summary>
	/// Unity calls this on the host when a client leaves. It is guarded by Connected so that
	/// "disconnected" is raised only once.
	/// </summary>
	void OnPlayerDisconnected(NetworkPlayer player)
	{
		if (Player.Connected && Player.isServer)
		{
			Player.Connected = false;
			Player.Multiplayer = false;
				DDebug.Log("Disconnessione!");
			Get_Msg("disconnected", this);
		}
	}

	/// <summary>
	/// The matching case for the non-host side, when it loses the host.
	/// </summary>
	void OnDisconnectedFromServer(NetworkDisconnection info)
	{
		if (Player.Connected && !Player.isServer)
		{
			Player.Connected = false;
			Player.Multiplayer = false;
			DDebug.Log("Disconnessione!");
			Get_Msg("disconnected", this);
		}
	}
	#region MP Communication Utility

	/// <summary>
	/// Fixed-point encoding at 1/2000 unit. FloorToInt rounds down, so 12.3456 becomes
	/// floor(24691.2) = 24691 and decodes to 12.3455, and -0.0001 becomes -1. Values stay within
	/// int range while their magnitude is under about 1,073,741.
	/// </summary>
	int EncodeFloat(float f)
	{
		return Mathf.FloorToInt(f * 2000.0f);  
	}

	/// <summary>
	/// Inverse of EncodeFloat; 0.0005 equals 1/2000.
	/// </summary>
	float DecodeToFloat(int n)
	{
		return n * 0.0005f;  
	}
	#endregion


	// ALLCARS SERIALIZATION --------------------------------------
	public string SerializeAllCars()
	{

		// Same 8-int layout as SerializeServerCars, but it covers every slot except 1 and fills a
		// buffer it allocates itself.
		int idx = 0; //index dell'array
		int j = 0; //Posizione del possibile multiplayer
		// Every car but the other player's: more than the three that the shared buffer holds.
		int[] allCarsBuffer = new int[CAR_DATA_BUFFER_SIZE * (CarsNumber - 1)];

		if (Car_SC.Cars == null || Car_SC.Cars.Length <= 0) return string.Empty;

		for (j = 0; j < CarsNumber ; j++)
		{
			if (j == 1) continue;
            Car_SC aCar = Car_SC.Cars[j];
            // Position is projected ahead by velocity times the WiFi send interval, so the
            // receiver gets where the car should be by the next update.
            allCarsBuffer[idx * CAR_DATA_BUFFER_SIZE + 0] = EncodeFloat(aCar._transform.position.x + (aCar._rigidbody.velocity.x * MULTIPLAYER_CLIENT_WIFI_UPDATE_RATE));
            allCarsBuffer[idx * CAR_DATA_BUFFER_SIZE + 1] = EncodeFloat(aCar._transform.position.y + (aCar._rigidbody.velocity.y * MULTIPLAYER_CLIENT_WIFI_UPDATE_RATE));
            allCarsBuffer[idx * CAR_DATA_BUFFER_SIZE + 2] = EncodeFloat(aCar._transform.position.z + (aCar._rigidbody.velocity.z * MULTIPLAYER_CLIENT_WIFI_UPDATE_RATE));

			allCarsBuffer[(idx * CAR_DATA_BUFFER_SIZE) + 3] = EncodeFloat(aCar._transform.rotation.eulerAngles.x);
			allCarsBuffer[(idx * CAR_DATA_BUFFER_SIZE) + 4] = EncodeFloat(aCar._transform.rotation.eulerAngles.y);
			allCarsBuffer[(idx * CAR_DATA_BUFFER_SIZE) + 5] = EncodeFloat(aCar._transform.rotation.eulerAngles.z);

			allCarsBuffer[(idx * CAR_DATA_BUFFER_SIZE) + 6] = EncodeFloat(aCar.WheelSet.Velocity);

			allCarsBuffer[(idx * CAR_DATA_BUFFER_SIZE) + 7] = EncodeFloat(aCar.steering);
			
			
			idx++;
		}
		
		return IntArray.ToString(allCarsBuffer);
	}


	/// <summary>
	/// Integer string form of the host's slots 0, 2 and 3, in that order, as idx 0, 1 and 2 of
	/// communicationBuffer.
	/// </summary>
	public string SerializeServerCars()
	{
		
		int idx = 0; //index dell'array
		int j = 0; //Posizione del possibile multiplayer
		// Look-ahead time equal to the current send interval. For example, x = 100 with vx = 20 at
		// 0.030 s is sent as 100.6.
		float updRate = Player.WifiMultiplayer ? MULTIPLAYER_CLIENT_WIFI_UPDATE_RATE : MULTIPLAYER_CLIENT_UPDATE_RATE;

		if (Car_SC.Cars == null || Car_SC.Cars.Length <= 0) return string.Empty;

		// Slot 1 is skipped because it belongs to the other peer.
		for (j = 0; j < 4 ; j++)
		{
			if (j == 1) continue;
			Car_SC aCar = Car_SC.Cars[j];
			communicationBuffer[idx * CAR_DATA_BUFFER_SIZE + 0] = EncodeFloat(aCar._transform.position.x + (aCar._rigidbody.velocity.x * updRate));
			communicationBuffer[idx * CAR_DATA_BUFFER_SIZE + 1] = EncodeFloat(aCar._transform.position.y + (aCar._rigidbody.velocity.y * updRate));
			communicationBuffer[idx * CAR_DATA_BUFFER_SIZE + 2] = EncodeFloat(aCar._transform.position.z + (aCar._rigidbody.velocity.z * updRate));
			
			communicationBuffer[(idx * CAR_DATA_BUFFER_SIZE) + 3] = EncodeFloat(aCar._transform.rotation.eulerAngles.x);
			communicationBuffer[(idx * CAR_DATA_BUFFER_SIZE) + 4] = EncodeFloat(aCar._transform.rotation.eulerAngles.y);
			communicationBuffer[(idx * CAR_DATA_BUFFER_SIZE) + 5] = EncodeFloat(aCar._transform.rotation.eulerAngles.z);
			
			communicationBuffer[(idx * CAR_DATA_BUFFER_SIZE) + 6] = EncodeFloat(aCar.WheelSet.Velocity);
			
			communicationBuffer[(idx * CAR_DATA_BUFFER_SIZE) + 7] = EncodeFloat(aCar.steering);
			
			
			idx++;
		}
		
		return IntArray.ToString(communicationBuffer);
	}

	/// <summary>
	/// Float form of slots 0, 2 and 3. Each car takes 10 entries; unlike the int form, it carries
	/// the full velocity vector instead of the wheel speed.
	/// </summary>
	public float[] SerializeServerCarsFloat()
	{
		
		int idx = 0; //index dell'array
		int j = 0; //Posizione del possibile multiplayer
		float updRate = Player.WifiMultiplayer ? MULTIPLAYER_CLIENT_WIFI_UPDATE_RATE : MULTIPLAYER_CLIENT_UPDATE_RATE;

		if (Car_SC.Cars == null || Car_SC.Cars.Length <= 0) return null;

		for (j = 0; j < 4 ; j++)
		{
			if (j == 1) continue;
			Car_SC aCar = Car_SC.Cars[j];
			// Entries 0-2 hold the projected position, 3-5 the Euler angles, 6-8 the rigidbody
			// velocity and 9 the steering.
			communicationBufferFloat[idx * 10 + 0] = aCar._transform.position.x + (aCar._rigidbody.velocity.x * updRate);
			communicationBufferFloat[idx * 10 + 1] = aCar._transform.position.y + (aCar._rigidbody.velocity.y * updRate);
			communicationBufferFloat[idx * 10 + 2] = aCar._transform.position.z + (aCar._rigidbody.velocity.z * updRate);
			
			communicationBufferFloat[(idx * 10) + 3] = aCar._transform.rotation.eulerAngles.x;
			communicationBufferFloat[(idx * 10) + 4] = aCar._transform.rotation.eulerAngles.y;
			communicationBufferFloat[(idx * 10) + 5] = aCar._transform.rotation.eulerAngles.z;

			communicationBufferFloat[(idx * 10) + 6] = aCar._rigidbody.velocity.x;
			communicationBufferFloat[(idx * 10) + 7] = aCar._rigidbody.velocity.y;
			communicationBufferFloat[(idx * 10) + 8] = aCar._rigidbody.velocity.z;
			
			communicationBufferFloat[(idx * 10) + 9] = aCar.steering;
			
			idx++;
		}
		
		return communicationBufferFloat;
	}

	/// <summary>
	/// Same data as SerializeServerCarsFloat, packed for GPG; it returns the shared 122-byte array.
	/// </summary>
	public byte[] SerializeServerCarsByte()
	{
		
		int idx = 0; //index dell'array
		int j = 0; //Posizione del possibile multiplayer
		float updRate = Player.WifiMultiplayer ? MULTIPLAYER_CLIENT_WIFI_UPDATE_RATE : MULTIPLAYER_CLIENT_UPDATE_RATE;

		if (Car_SC.Cars == null || Car_SC.Cars.Length <= 0) return null;

		for (j = 0; j < 4 ; j++)
		{
			if (j == 1) continue;
			Car_SC aCar = Car_SC.Cars[j];
			communicationBufferFloat[idx * 10 + 0] = aCar._transform.position.x + (aCar._rigidbody.velocity.x * updRate);
			communicationBufferFloat[idx * 10 + 1] = aCar._transform.position.y + (aCar._rigidbody.velocity.y * updRate);
			communicationBufferFloat[idx * 10 + 2] = aCar._transform.position.z + (aCar._rigidbody.velocity.z * updRate);
			
			communicationBufferFloat[(idx * 10) + 3] = aCar._transform.rotation.eulerAngles.x;
			communicationBufferFloat[(idx * 10) + 4] = aCar._transform.rotation.eulerAngles.y;
			communicationBufferFloat[(idx * 10) + 5] = aCar._transform.rotation.eulerAngles.z;

			communicationBufferFloat[(idx * 10) + 6] = aCar._rigidbody.velocity.x;
			communicationBufferFloat[(idx * 10) + 7] = aCar._rigidbody.velocity.y;
			communicationBufferFloat[(idx * 10) + 8] = aCar._rigidbody.velocity.z;
			
			communicationBufferFloat[(idx * 10) + 9] = aCar.steering;
			
			idx++;
		}
		// Copies all 30 floats (120 bytes) to offset 2, which leaves byte 0 for the opcode that
		// MPSendMessage writes.
		Buffer.BlockCopy(communicationBufferFloat, 0, communicationBufferByteGPG, 2, 120);
		return communicationBufferByteGPG;
	}

	/// <summary>
	/// Integer string form of the non-host peer's slots 1, 4 and 5; the skips give exactly three
	/// cars for the 24-int buffer.
	/// </summary>
	public string SerializeClientCars()
	{
		
		int idx = 0; //index dell'array
		int j = 1; //Posizione del possibile multiplayer
		float updRate = Player.WifiMultiplayer ? MULTIPLAYER_CLIENT_WIFI_UPDATE_RATE : MULTIPLAYER_CLIENT_UPDATE_RATE;

		if (Car_SC.Cars == null || Car_SC.Cars.Length <= 0) return string.Empty;
		
		// With CarsNumber at 6 this visits 1, 4 and 5. A larger CarsNumber would add more cars
		// than the 3-car buffers hold.
		for (j = 1; j < CarsNumber ; j++)
		{
			if (j == 2) continue;
			if (j == 3) continue;
			Car_SC aCar = Car_SC.Cars[j];
			communicationBuffer[idx * CAR_DATA_BUFFER_SIZE + 0] = EncodeFloat(aCar._transform.position.x + (aCar._rigidbody.velocity.x * updRate));
            communicationBuffer[idx * CAR_DATA_BUFFER_SIZE + 1] = EncodeFloat(aCar._transform.position.y + (aCar._rigidbody.velocity.y * updRate));
            communicationBuffer[idx * CAR_DATA_BUFFER_SIZE + 2] = EncodeFloat(aCar._transform.position.z + (aCar._rigidbody.velocity.z * updRate));

			communicationBuffer[(idx * CAR_DATA_BUFFER_SIZE) + 3] = EncodeFloat(aCar._transform.rotation.eulerAngles.x);
			communicationBuffer[(idx * CAR_DATA_BUFFER_SIZE) + 4] = EncodeFloat(aCar._transform.rotation.eulerAngles.y);
			communicationBuffer[(idx * CAR_DATA_BUFFER_SIZE) + 5] = EncodeFloat(aCar._transform.rotation.eulerAngles.z);

			communicationBuffer[(idx * CAR_DATA_BUFFER_SIZE) + 6] = EncodeFloat(aCar.WheelSet.Velocity);

			communicationBuffer[(idx * CAR_DATA_BUFFER_SIZE) + 7] = EncodeFloat(aCar.steering);
			
			
			idx++;
		}
		
		return IntArray.ToString(communicationBuffer);
	}

	public float[] SerializeClientCarsFloat()
	{
		
		int idx = 0; //index dell'array
		int j = 1; //Posizione del possibile multiplayer
		float updRate = Player.WifiMultiplayer ? MULTIPLAYER_CLIENT_WIFI_UPDATE_RATE : MULTIPLAYER_CLIENT_UPDATE_RATE;

		if (Car_SC.Cars == null || Car_SC.Cars.Length <= 0) return null;

		for (j = 1; j < CarsNumber ; j++)
		{
			if (j == 2) continue;
			if (j == 3) continue;
			Car_SC aCar = Car_SC.Cars[j];
			communicationBufferFloat[idx * 10 + 0] = aCar._transform.position.x + (aCar._rigidbody.velocity.x * updRate);
			communicationBufferFloat[idx * 10 + 1] = aCar._transform.position.y + (aCar._rigidbody.velocity.y * updRate);
			communicationBufferFloat[idx * 10 + 2] = aCar._transform.position.z + (aCar._rigidbody.velocity.z * updRate);
			
			communicationBufferFloat[(idx * 10) + 3] = aCar._transform.rotation.eulerAngles.x;
			communicationBufferFloat[(idx * 10) + 4] = aCar._transform.rotation.eulerAngles.y;
			communicationBufferFloat[(idx * 10) + 5] = aCar._transform.rotation.eulerAngles.z;
			
			communicationBufferFloat[(idx * 10) + 6] = aCar._rigidbody.velocity.x;
			communicationBufferFloat[(idx * 10) + 7] = aCar._rigidbody.velocity.y;
			communicationBufferFloat[(idx * 10) + 8] = aCar._rigidbody.velocity.z;
			
			communicationBufferFloat[(idx * 10) + 9] = aCar.steering;
			
			idx++;
		}
		
		return communicationBufferFloat;
	}

	/// <summary>
	/// GPG packet form of slots 1, 4 and 5, with the same 2-byte header gap as the host version.
	/// </summary>
	public byte[] SerializeClientCarsByte()
	{
		
		int idx = 0; //index dell'array
		int j = 1; //Posizione del possibile multiplayer
		float updRate = Player.WifiMultiplayer ? MULTIPLAYER_CLIENT_WIFI_UPDATE_RATE : MULTIPLAYER_CLIENT_UPDATE_RATE;

		if (Car_SC.Cars == null || Car_SC.Cars.Length <= 0) return null;

		for (j = 1; j < CarsNumber ; j++)
		{
			if (j == 2) continue;
			if (j == 3) continue;
			Car_SC aCar = Car_SC.Cars[j];
			communicationBufferFloat[idx * 10 + 0] = aCar._transform.position.x + (aCar._rigidbody.velocity.x * updRate);
			communicationBufferFloat[idx * 10 + 1] = aCar._transform.position.y + (aCar._rigidbody.velocity.y * updRate);
			communicationBufferFloat[idx * 10 + 2] = aCar._transform.position.z + (aCar._rigidbody.velocity.z * updRate);
			
			communicationBufferFloat[(idx * 10) + 3] = aCar._transform.rotation.eulerAngles.x;
			communicationBufferFloat[(idx * 10) + 4] = aCar._transform.rotation.eulerAngles.y;
			communicationBufferFloat[(idx * 10) + 5] = aCar._transform.rotation.eulerAngles.z;
			
			communicationBufferFloat[(idx * 10) + 6] = aCar._rigidbody.velocity.x;
			communicationBufferFloat[(idx * 10) + 7] = aCar._rigidbody.velocity.y;
			communicationBufferFloat[(idx * 10) + 8] = aCar._rigidbody.velocity.z;
			
			communicationBufferFloat[(idx * 10) + 9] = aCar.steering;
			
			idx++;
		}
		Buffer.BlockCopy(communicationBufferFloat, 0, communicationBufferByteGPG, 2, 120);
		return communicationBufferByteGPG;
	}



	// POSIZIONE/CATTURA --------------------------------------

	/// <summary>
	/// Funzione che serializza la posizione di una macchina in stringa.
	/// Serve per lo SYNC delle macchine in multiplayer
	/// </summary>
	public string SerializeCar(int carnumber)
	{
		// Single-car snapshot with no look-ahead; it also includes the ghosting value in entry 8.
		if (Car_SC.Cars == null || Car_SC.Cars.Length <= 0) return string.Empty;
		Car_SC aCar = Car_SC.Cars[carnumber];

		shortCommunicationBuffer[0] = EncodeFloat(aCar._transform.position.x);
		shortCommunicationBuffer[1] = EncodeFloat(aCar._transform.position.y);
		shortCommunicationBuffer[2] = EncodeFloat(aCar._transform.position.z);

		shortCommunicationBuffer[3] = EncodeFloat(aCar._transform.rotation.eulerAngles.x);
		shortCommunicationBuffer[4] = EncodeFloat(aCar._transform.rotation.eulerAngles.y);
		shortCommunicationBuffer[5] = EncodeFloat(aCar._transform.rotation.eulerAngles.z);

		shortCommunicationBuffer[6] = EncodeFloat(aCar.WheelSet.Velocity);

		shortCommunicationBuffer[7] = EncodeFloat(aCar.steering);
	
		shortCommunicationBuffer[8] = EncodeFloat(aCar.ghosting);

		return IntArray.ToString(shortCommunicationBuffer);
	}



	/// <summary>
	/// Funzione che deserializza la posizione di una macchina da stringa.
	/// Serve per lo SYNC delle macchine in multiplayer
	/// </summary>
	/// <param name="descriptor">
	/// A <see cref="System.String"/>
	/// </param>
	public void DeserializeAllCars(string descriptor)
	{
		// Reads the layout that SerializeAllCars writes, but into the shared 24-int buffer, and
		// applies each car halfway.
		int idx = 0; //index dell'array
		int j = 0; //Posizione del possibile multiplayer

		if (descriptor == string.Empty) return;

		if (Car_SC.Cars == null || Car_SC.Cars.Length <= 0) return;

		IntArray.FromString(descriptor, ref communicationBuffer);


		Debug.Log(descriptor.Length);
		for(j = 0; j < CarsNumber ; j++)
		{
			if (j == 1) continue;
			Car_SC aCar = Car_SC.Cars[j];
			

			v3.x = DecodeToFloat(communicationBuffer[idx * CAR_DATA_BUFFER_SIZE + 0]);
			v3.y = DecodeToFloat(communicationBuffer[idx * CAR_DATA_BUFFER_SIZE + 1]);
			v3.z = DecodeToFloat(communicationBuffer[idx * CAR_DATA_BUFFER_SIZE + 2]);
			// Lerp at 0.5 moves halfway to the received point. For example, local x 100 with
			// received 110 lands at 105.
			aCar._rigidbody.MovePosition(Vector3.Lerp(aCar._transform.position, v3, 0.5f));
			
			
			v3.x = DecodeToFloat(communicationBuffer[idx * CAR_DATA_BUFFER_SIZE + 3]);
			v3.y = DecodeToFloat(communicationBuffer[idx * CAR_DATA_BUFFER_SIZE + 4]);
			v3.z = DecodeToFloat(communicationBuffer[idx * CAR_DATA_BUFFER_SIZE + 5]);
			// Rotation is also moved halfway, through quaternion Lerp, so the car turns smoothly
			// instead of snapping.
			aCar._rigidbody.MoveRotation(Quaternion.Lerp(aCar._transform.rotation, Quaternion.Euler(v3), 0.5f));
			
			// Kinematic bodies are skipped. Speed is set along the car's own forward as the
			// midpoint of local and received wheel speed: 30 and 40 give 35.
			if (!aCar._rigidbody.isKinematic)
				aCar._rigidbody.velocity = aCar._transform.forward * Mathf.Lerp(aCar.WheelSet.Velocity, DecodeToFloat(communicationBuffer[idx * CAR_DATA_BUFFER_SIZE + 6]), 0.5f);

			aCar.steering = DecodeToFloat(communicationBuffer[idx * CAR_DATA_BUFFER_SIZE + 7]);

			idx++;
		}
	}


	/// <summary>
	/// Applies the host's slots 0, 2 and 3 in the order they were serialized. Position, rotation
	/// and speed are each moved halfway.
	/// </summary>
	public void DeserializeServerCars(string descriptor)
	{
		int idx = 0; //index dell'array
		int j = 0; //Posizione del possibile multiplayer
		
		if (descriptor == string.Empty) return;
		
		if (Car_SC.Cars == null || Car_SC.Cars.Length <= 0) return;
		
		IntArray.FromString(descriptor, ref communicationBuffer);

		for(j = 0; j < 4 ; j++)
		{
			if (j == 1) continue;
			Car_SC aCar = Car_SC.Cars[j];
			
			
			v3.x = DecodeToFloat(communicationBuffer[idx * CAR_DATA_BUFFER_SIZE + 0]);
			v3.y = DecodeToFloat(communicationBuffer[idx * CAR_DATA_BUFFER_SIZE + 1]);
			v3.z = DecodeToFloat(communicationBuffer[idx * CAR_DATA_BUFFER_SIZE + 2]);
			aCar._rigidbody.MovePosition(Vector3.Lerp(aCar._transform.position, v3, 0.5f));
			
			
			v3.x = DecodeToFloat(communicationBuffer[idx * CAR_DATA_BUFFER_SIZE + 3]);
			v3.y = DecodeToFloat(communicationBuffer[idx * CAR_DATA_BUFFER_SIZE + 4]);
			v3.z = DecodeToFloat(communicationBuffer[idx * CAR_DATA_BUFFER_SIZE + 5]);
			aCar._rigidbody.MoveRotation(Quaternion.Lerp(aCar._transform.rotation, Quaternion.Euler(v3), 0.5f));
			
			if (!aCar._rigidbody.isKinematic)
				aCar._rigidbody.velocity = aCar._transform.forward * Mathf.Lerp(aCar.WheelSet.Velocity, DecodeToFloat(communicationBuffer[idx * CAR_DATA_BUFFER_SIZE + 6]), 0.5f);
			
			aCar.steering = DecodeToFloat(communicationBuffer[idx * CAR_DATA_BUFFER_SIZE + 7]);
			
			idx++;
		}
	}


	/// <summary>
	/// Float counterpart. Position moves only MULTIPLAYER_POSITION_DAMPENING of the way (local x
	/// 100 with received 110 gives 101.5). Rotation still moves halfway, and the velocity vector is
	/// copied as is.
	/// </summary>
	public void DeserializeServerCarsFloat(float[] descriptor)
	{
		int idx = 0; //index dell'array
		int j = 0; //Posizione del possibile multiplayer
		
		if (descriptor == null) return;
		
		if (Car_SC.Cars == null || Car_SC.Cars.Length <= 0) return;

		for(j = 0; j < 4 ; j++)
		{
			if (j == 1) continue;
			Car_SC aCar = Car_SC.Cars[j];
			
			
			v3.x = descriptor[idx * 10 + 0];
			v3.y = descriptor[idx * 10 + 1];
			v3.z = descriptor[idx * 10 + 2];
			aCar._rigidbody.MovePosition(Vector3.Lerp(aCar._transform.position, v3, MULTIPLAYER_POSITION_DAMPENING));
			
			
			v3.x = descriptor[(idx * 10) + 3];
			v3.y = descriptor[(idx * 10) + 4];
			v3.z = descriptor[(idx * 10) + 5];
			aCar._rigidbody.MoveRotation(Quaternion.Lerp(aCar._transform.rotation, Quaternion.Euler(v3), 0.5f));
			
			// Velocity is written only on non-kinematic bodies, and without blending.
			if (!aCar._rigidbody.isKinematic)
			{
				v3.x = descriptor[(idx * 10) + 6];
				v3.y = descriptor[(idx * 10) + 7];
				v3.z = descriptor[(idx * 10) + 8];
				aCar._rigidbody.velocity = v3;
			}
			aCar.steering = descriptor[(idx * 10) + 9];
			
			idx++;
		}
	}

	/// <summary>
	/// GPG counterpart of DeserializeServerCarsFloat. It unpacks the 120 float bytes behind the
	/// 2-byte header into the shared float buffer.
	/// </summary>
	public void DeserializeServerCarsByte(byte[] descriptor)
	{
		int idx = 0; //index dell'array
		int j = 0; //Posizione del possibile multiplayer
		
		// A packet shorter than header plus 30 floats is dropped before BlockCopy could read past
		// its end.
		if (descriptor == null || descriptor.Length < 2 + 120) return;
		
		if (Car_SC.Cars == null || Car_SC.Cars.Length <= 0) return;
		Buffer.BlockCopy(descriptor, 2, communicationBufferFloat, 0, 120);
		for(j = 0; j < 4 ; j++)
		{
			if (j == 1) continue;
			Car_SC aCar = Car_SC.Cars[j];
			
			v3.x = communicationBufferFloat[idx * 10 + 0];
			v3.y = communicationBufferFloat[idx * 10 + 1];
			v3.z = communicationBufferFloat[idx * 10 + 2];
			aCar._rigidbody.MovePosition(Vector3.Lerp(aCar._transform.position, v3, MULTIPLAYER_POSITION_DAMPENING));
			
			
			v3.x = communicationBufferFloat[(idx * 10) + 3];
			v3.y = communicationBufferFloat[(idx * 10) + 4];
			v3.z = communicationBufferFloat[(idx * 10) + 5];
			aCar._rigidbody.MoveRotation(Quaternion.Lerp(aCar._transform.rotation, Quaternion.Euler(v3), 0.5f));
			
			if (!aCar._rigidbody.isKinematic)
			{
				v3.x = communicationBufferFloat[(idx * 10) + 6];
				v3.y = communicationBufferFloat[(idx * 10) + 7];
				v3.z = communicationBufferFloat[(idx * 10) + 8];
				aCar._rigidbody.velocity = v3;
			}
			aCar.steering = communicationBufferFloat[(idx * 10) + 9];
			
			idx++;
		}
	}

	/// <summary>
	/// Applies the other peer's slots 1, 4 and 5 from the integer string, with the same halfway
	/// blending as DeserializeServerCars.
	/// </summary>
	public void DeserializeClientCars(string descriptor)
	{
		int idx = 0; //index dell'array
		int j = 1; //Posizione del possibile multiplayer
		
		if (descriptor == string.Empty) return;
		
		if (Car_SC.Cars == null || Car_SC.Cars.Length <= 0) return;
		
		IntArray.FromString(descriptor, ref communicationBuffer);
		
		for(j = 1; j < CarsNumber ; j++)
		{
			if (j == 2) continue;
			if (j == 3) continue;

			Car_SC aCar = Car_SC.Cars[j];

			v3.x = DecodeToFloat(communicationBuffer[idx * CAR_DATA_BUFFER_SIZE + 0]);
			v3.y = DecodeToFloat(communicationBuffer[idx * CAR_DATA_BUFFER_SIZE + 1]);
			v3.z = DecodeToFloat(communicationBuffer[idx * CAR_DATA_BUFFER_SIZE + 2]);
			aCar._rigidbody.MovePosition(Vector3.Lerp(aCar._transform.position, v3, 0.5f));
			
			
			v3.x = DecodeToFloat(communicationBuffer[idx * CAR_DATA_BUFFER_SIZE + 3]);
			v3.y = DecodeToFloat(communicationBuffer[idx * CAR_DATA_BUFFER_SIZE + 4]);
			v3.z = DecodeToFloat(communicationBuffer[idx * CAR_DATA_BUFFER_SIZE + 5]);
			aCar._rigidbody.MoveRotation(Quaternion.Lerp(aCar._transform.rotation, Quaternion.Euler(v3), 0.5f));
			
			if (!aCar._rigidbody.isKinematic)
				aCar._rigidbody.velocity = aCar._transform.forward * Mathf.Lerp(aCar.WheelSet.Velocity, DecodeToFloat(communicationBuffer[idx * CAR_DATA_BUFFER_SIZE + 6]), 0.5f);
			
			aCar.steering = DecodeToFloat(communicationBuffer[idx * CAR_DATA_BUFFER_SIZE + 7]);
			
			idx++;
		}
	}



	/// <summary>
	/// Float counterpart for slots 1, 4 and 5: position dampened, rotation halfway, velocity
	/// copied.
	/// </summary>
	public void DeserializeClientCarsFloat(float[] descriptor)
	{
		int idx = 0; //index dell'array
		int j = 1; //Posizione del possibile multiplayer
		
		if (descriptor == null) return;
		
		if (Car_SC.Cars == null || Car_SC.Cars.Length <= 0) return;
		
		for(j = 1; j < CarsNumber ; j++)
		{
			if (j == 2) continue;
			if (j == 3) continue;
			Car_SC aCar = Car_SC.Cars[j];
			
			
			v3.x = descriptor[idx * 10 + 0];
			v3.y = descriptor[idx * 10 + 1];
			v3.z = descriptor[idx * 10 + 2];
			aCar._rigidbody.MovePosition(Vector3.Lerp(aCar._transform.position, v3, MULTIPLAYER_POSITION_DAMPENING));
			
			
			v3.x = descriptor[(idx * 10) + 3];
			v3.y = descriptor[(idx * 10) + 4];
			v3.z = descriptor[(idx * 10) + 5];
			aCar._rigidbody.MoveRotation(Quaternion.Lerp(aCar._transform.rotation, Quaternion.Euler(v3), 0.5f));
			
			if (!aCar._rigidbody.isKinematic)
			{
				v3.x = descriptor[(idx * 10) + 6];
				v3.y = descriptor[(idx * 10) + 7];
				v3.z = descriptor[(idx * 10) + 8];
				aCar._rigidbody.velocity = v3;
			}
			aCar.steering = descriptor[(idx * 10) + 9];
			
			idx++;
		}
	}

	/// <summary>
	/// GPG packet counterpart for slots 1, 4 and 5. It has the same 122-byte minimum as the host
	/// version.
	/// </summary>
	public void DeserializeClientCarsByte(byte[] descriptor)
	{
		int idx = 0; //index dell'array
		int j = 1; //Posizione del possibile multiplayer
		
		if (descriptor == null || descriptor.Length < 2 + 120) return;
		
		if (Car_SC.Cars == null || Car_SC.Cars.Length <= 0) return;
		Buffer.BlockCopy(descriptor, 2, communicationBufferFloat, 0, 120);
		for(j = 1; j < CarsNumber ; j++)
		{
			if (j == 2) continue;
			if (j == 3) continue;
			Car_SC aCar = Car_SC.Cars[j];

			v3.x = communicationBufferFloat[idx * 10 + 0];
			v3.y = communicationBufferFloat[idx * 10 + 1];
			v3.z = communicationBufferFloat[idx * 10 + 2];
			aCar._rigidbody.MovePosition(Vector3.Lerp(aCar._transform.position, v3, MULTIPLAYER_POSITION_DAMPENING));
			
			
			v3.x = communicationBufferFloat[(idx * 10) + 3];
			v3.y = communicationBufferFloat[(idx * 10) + 4];
			v3.z = communicationBufferFloat[(idx * 10) + 5];
			aCar._rigidbody.MoveRotation(Quaternion.Lerp(aCar._transform.rotation, Quaternion.Euler(v3), 0.5f));
			
			if (!aCar._rigidbody.isKinematic)
			{
				v3.x = communicationBufferFloat[(idx * 10) + 6];
				v3.y = communicationBufferFloat[(idx * 10) + 7];
				v3.z = communicationBufferFloat[(idx * 10) + 8];
				aCar._rigidbody.velocity = v3;
			}
			aCar.steering = communicationBufferFloat[(idx * 10) + 9];
			
			idx++;
		}
	}

	/// <summary>
	/// Funzione che deserializza la posizione di una macchina da stringa.
	/// Serve per lo SYNC delle macchine in multiplayer
	/// Gli dice a quale macchina applicarla
	/// </summary>
	/// <param name="descriptor">
	/// A <see cref="System.String"/>
	/// </param>
	/// <param name="carnumber">
	/// A <see cref="System.Int32"/>
	/// </param>
	public void DeserializeCar(string descriptor, int carnumber)
	{
		// Unlike the multi-car readers, this one places the car exactly, with no blending, and
		// also sets ghosting.
		if (descriptor == string.Empty) return;

		if (Car_SC.Cars == null || Car_SC.Cars.Length <= 0) return;

		IntArray.FromString(descriptor, ref shortCommunicationBuffer);

		Car_SC aCar = Car_SC.Cars[carnumber];

		v3.x = DecodeToFloat(shortCommunicationBuffer[0]);
		v3.y = DecodeToFloat(shortCommunicationBuffer[1]);
		v3.z = DecodeToFloat(shortCommunicationBuffer[2]);
		aCar._rigidbody.MovePosition(v3);

		v3.x = DecodeToFloat(shortCommunicationBuffer[3]);
		v3.y = DecodeToFloat(shortCommunicationBuffer[4]);
		v3.z = DecodeToFloat(shortCommunicationBuffer[5]);
		aCar._rigidbody.MoveRotation(Quaternion.Euler(v3));
		
		if (!aCar._rigidbody.isKinematic)
			aCar._rigidbody.velocity = aCar._transform.forward * DecodeToFloat(shortCommunicationBuffer[6]);

		aCar.steering = DecodeToFloat(shortCommunicationBuffer[7]);

		aCar.ghosting = DecodeToFloat(shortCommunicationBuffer[8]);
	}

	/// <summary>
	/// GPG room-loss handler. It acts only on the host side, and only clears Connected before
	/// raising "disconnected".
	/// </summary>
	private void OnDisconnectionFromRoom()
	{
		if (Player.Connected && Player.isServer)
		{
			Player.Connected = false;
			DDebug.Log("Disconnessione GPG!");
			Get_Msg("disconnected", this);
		}
	}

	/// <summary>
	/// Clears the table first, because Dictionary.Add throws on a key that already exists.
	/// </summary>
	public void PopulateOpCodes()
	{
		MsgOpCodes.Clear();
		for(int i = 0; i < (int)MSG_OPCODES_RACE.OPCODES_NUM; i++)
		{
			// Each enum name maps to its numeric value cast to byte. The message names passed to
			// MPSendMessage must match these names exactly.
			MsgOpCodes.Add(((MSG_OPCODES_RACE)i).ToString().Trim(), (byte)i);
		}
	}

	public byte GetOpCode(string method)
	{
		if(MsgOpCodes.ContainsKey(method)) return MsgOpCodes[method];
		// A name that is not found maps to 0, the same byte as the enum's value 0.
		return 0;
	}

	/// <summary>
	/// Layout is [opcode][length][UTF-8 text]. The length is capped at arr.Length - 2, so with the
	/// 110-byte buffer at most 108 bytes are copied. For example, "3" gives arr[1] = 1 and arr[2] =
	/// '3'.
	/// </summary>
	public void FillParamsBytes(ref byte[] arr, string par)
	{
		arr[1] = (byte)Mathf.Min(Encoding.UTF8.GetByteCount(par), arr.Length - 2);
		Buffer.BlockCopy(Encoding.UTF8.GetBytes(par), 0, arr, 2, arr[1]);
	}

	public string ExtractMessageParams(ref byte[] arr)
	{
		if (arr == null || arr.Length < 2) return string.Empty;
		// The stated length is clamped to what the packet actually holds, so a short or damaged
		// packet cannot overread.
		int len = Mathf.Min(arr[1], arr.Length - 2);
		return Encoding.UTF8.GetString(arr, 2, len);
	}

	/// <summary>
	/// Only queues the packet. The handlers run later, inside ProcessGPGMessages.
	/// </summary>
	public void OnRealTimeMessageReceived(string id, byte[] data)
	{
		MsgQueue.Enqueue(data);
	}

	/// <summary>
	/// Drains every queued packet in arrival order and calls the method that matches byte 0. Empty
	/// packets and unknown opcodes are skipped. String handlers get the decoded parameter text; the
	/// car-state handlers get the raw packet.
	/// </summary>
	public void ProcessGPGMessages()
	{
		while(MsgQueue.Count > 0)
		{
			byte[] currMessage = MsgQueue.Dequeue();
			if (currMessage == null || currMessage.Length == 0) continue;
			switch((MSG_OPCODES_RACE)currMessage[0])
			{
				case MSG_OPCODES_RACE.GCDisconnected : GCDisconnected(); break;
				case MSG_OPCODES_RACE.MPTaunt : MPTaunt(ExtractMessageParams(ref currMessage)); break;
				case MSG_OPCODES_RACE.MPMenu : MPMenu(); break;
				case MSG_OPCODES_RACE.MPLoadMap : MPLoadMap(ExtractMessageParams(ref currMessage)); break;
				case MSG_OPCODES_RACE.MPFinished : MPFinished(ExtractMessageParams(ref currMessage)); break;
				case MSG_OPCODES_RACE.MPPause : MPPause(); break;
				case MSG_OPCODES_RACE.MPUnpause : MPUnpause(); break;
				case MSG_OPCODES_RACE.MPBonus : MPBonus(ExtractMessageParams(ref currMessage)); break;
				case MSG_OPCODES_RACE.MPReadyForRace : MPReadyForRace(); break;
				case MSG_OPCODES_RACE.MPAllCarsFByte : MPAllCarsFByte(currMessage); break;
				case MSG_OPCODES_RACE.MPCarFByte : MPCarFByte(currMessage); break;
			}
		}
	}

	/// <summary>
	/// Input is ignored until 1.7 s of GUI time has built up, so a touch that is still in progress
	/// when the tutorial opens cannot close it. The timer keeps counting on every call.
	/// </summary>
	public void DismissTutorial()
	{
		if (DrakkarInput.GetAnyTouchUp() || DrakkarInput.GetBack() || DrakkarJoypad.AnyButton_Down())
		{
			if (tutorialTime >= 1.7f)
			{
				DrakkarTime.SetPause(false);
				Player.SaveTutorials();
				showingTutorial = false;
				PlayClick();
				// Plays the tutorial clip from its end at speed -2, running it backwards at double
				// speed to hide the panel.
				_guiAnimation.Play("RaceTut");
				_guiAnimation["RaceTut"].normalizedTime = 1.0f;
				_guiAnimation["RaceTut"].speed = -2.0f;
				ResumeSounds();
				s_Highlighter.SetEnable(false);
			}
		}
		tutorialTime += DrakkarTime.GUIdeltaTime;
	}

	public void PlayClick()
	{
		audioM.PlaySound(ButtonClick, 1);
	}

	/// <summary>
	/// Empties the spawner and sequencer and hides the resume screen; the two scene-change handlers
	/// call it before they load.
	/// </summary>
	public void CleanUp()
	{
		D_MainSpawner.clear();
		Sequencer.Clear();
		Resume_SC.visible = false;
	}

	/// <summary>
	/// Returns without sorting if any car or its WheelSet is missing, because the sort reads
	/// WheelSet on every entry.
	/// </summary>
	public void SortCars()
	{
		int i = 0;
		foreach (Car_SC aCar in Car_SC.Cars)
		{
			if (aCar == null || aCar.WheelSet == null)
				return;
		}
		
		BubbleSortCars(Car_SC.SortedCars);
		
		// 10 is a starting value above any slot index. After the loop it holds the best (lowest)
		// index held by a non-AI car.
		Car_SC.PlayerPosition = 10;		
		for (i = 0; i < CarsNumber; i++) 
		{
			// Positions are 0-based; UpdateCarGUI adds 1 for display.
			Car_SC.SortedCars[i].RacePosition = i;
			if (!Car_SC.SortedCars[i].AI)
			Car_SC.PlayerPosition = Mathf.Min(i, Car_SC.PlayerPosition);
		}
	}
	
	/// <summary>
	/// Sorts in place, leader first, by normalizedPathPosition. With 6 cars it always does 6 passes
	/// of 5 comparisons. It swaps only on strictly lower values, so tied cars keep their order.
	/// </summary>
	private void BubbleSortCars (Car_SC[] inputArray)
	{
		for (int write = 0; write < inputArray.Length; write++)
		{
			for (int sort = 0; sort < inputArray.Length -1; sort++)
			{
				if (inputArray[sort].WheelSet.normalizedPathPosition < inputArray[sort + 1].WheelSet.normalizedPathPosition)
				{
					Car_SC temp = inputArray[sort];
					inputArray[sort] = inputArray[sort + 1];
					inputArray[sort + 1] = temp;
				}
			}
		}
	}
	
	
	public void SortMissiles()
	{
		if (ActiveMissiles.Count > 0) {
			ActiveMissiles.Sort(sortMissiles);
		}
	}
	
	/// <summary>
	/// Orders missiles by descending pathLength.
	/// </summary>
	int sortMissiles(Missile ev1, Missile ev2)
	{
		return ev2.pathLength.CompareTo(ev1.pathLength);
	}
	
	/// <summary>
	/// Descending comparison on normalizedPathPosition, the same order that BubbleSortCars
	/// produces.
	/// </summary>
	int sortCars(Car_SC ev1, Car_SC ev2)
	{
		return ev2.WheelSet.normalizedPathPosition.CompareTo(ev1.WheelSet.normalizedPathPosition);
	}
	
    /// <summary>
    /// Refreshes the HUD for the car the camera is following. It returns early until that car, its
    /// WheelSet and the finish chunk exist, because the progress and speed readouts need all three.
    /// </summary>
    public void UpdateCarGUI()
    {
		if (!Car_SC.Cars[Camera_SC.instance.FollowingPlayerNumber] || !RoadBuilder.instance.finishChunk || !Car_SC.Cars[Camera_SC.instance.FollowingPlayerNumber].WheelSet) return;
		float l = (s_PistaDX.Position.x - s_PistaSX.Position.x);
		
		// Fraction of the race covered: distance from the start over the path length, less the
		// finish chunk and 200 units.
		float k = Car_SC.Cars[Camera_SC.instance.FollowingPlayerNumber].lengthFromStart / (RoadBuilder.instance.Path.Length - RoadBuilder.instance.finishChunk.ChunkLength - 200.0f);

		// Fill width is half of bar width times the fraction. For example, a 400-wide bar at k =
		// 0.5 gives 100.
		s_PistaFill.SetSize(l * k * .5f, s_PistaFill.SizeY);

		s_PistaPosition.SetText((Car_SC.Cars[Camera_SC.instance.FollowingPlayerNumber].RacePosition+1).ToStringLookup());
        s_Speed.SetText(Mathf.FloorToInt(Car_SC.Cars[Camera_SC.instance.FollowingPlayerNumber].WheelSet.Velocity * SPEED_UNIT).ToStringLookup());
        // RaceTime 125.678 splits into minutes 2, sec 5 and cents floor(100 × 0.678) = 67, shown
        // as 02:05:67.
        int minutes = Mathf.FloorToInt(RaceTime / 60);
		int sec = Mathf.FloorToInt(RaceTime) - (minutes * 60);
		int cents = Mathf.FloorToInt(100 * (RaceTime - (minutes * 60) - sec));

        GetTimeString2(minutes, sec, cents);
		// The textbox is pointed at the shared StringBuilder that GetTimeString2 just filled.
		s_Time.TextSettings.textBox.StringBuilder = stringB;
		s_Time.TextSettings.textBox.UpdateText();

		s_XButton.SetState(DrakkarJoypad.CurrentController == DrakkarJoypad.CONTROLLERS.MOGA? 1 : 0);
		s_YButton.SetState(DrakkarJoypad.CurrentController == DrakkarJoypad.CONTROLLERS.MOGA? 1 : 0);
		s_AButton.SetState(DrakkarJoypad.CurrentController == DrakkarJoypad.CONTROLLERS.MOGA? 1 : 0);

		// The ammo counter shows missiles first, then waves; with neither it is hidden together
		// with the X prompt.
		if(!Car_SC.Cars[Camera_SC.instance.FollowingPlayerNumber].finished)
		{
			if (Car_SC.Cars[Camera_SC.instance.FollowingPlayerNumber].currentAmmo > 0)
			{
				s_Ammo.SetEnable(true);
				s_XButton.SetEnable(DrakkarJoypad.JoyPad);
				s_Ammo.SetText(Car_SC.Cars[Camera_SC.instance.FollowingPlayerNumber].currentAmmo.ToStringLookup());
			}
			else if (Car_SC.Cars[Camera_SC.instance.FollowingPlayerNumber].currentWaves > 0)
			{
				s_Ammo.SetEnable(true);
				s_XButton.SetEnable(DrakkarJoypad.JoyPad);
				s_Ammo.SetText(Car_SC.Cars[Camera_SC.instance.FollowingPlayerNumber].currentWaves.ToStringLookup());
			}
			else
			{
				s_Ammo.SetEnable(false);
				s_XButton.SetEnable(false);
			}
		}
		if(Player.Multiplayer)
		{
			Set2PArrow();
		}

		if(hitVFXDuration > 0.0f)
		{
			D_DrakkarGUI.MainGUI.SpriteTable["Hit"].SetEnable( true );
			// Alpha runs from 0 to 0.8 as hitVFXDuration goes from 0 to 1. Color.Lerp clamps t, so
			// durations above 1 s hold the flash at 0.8.
			D_DrakkarGUI.MainGUI.SpriteTable["Hit"].SetColor(Color.Lerp(new Color(1.0f, 0.0f,0.0f,0.0f), new Color(1.0f, 0.0f,0.0f,0.8f), hitVFXDuration));
			hitVFXDuration -= Time.deltaTime;
		}

		if (showingTutorial && s_Highlighter.enable)
		{
			// t swings between 0.3 and 1.7. Color.Lerp clamps it to 1, so the highlighter goes
			// from 70% white to fully clear and stays clear while the sine is positive.
			s_Highlighter.SetColor(Color.Lerp(Color.white, Color.clear, 1.0f + 0.7f * Mathf.Sin(Time.realtimeSinceStartup * 30)));
		}
    }

	/// <summary>
	/// Places the marker over the other player's car: slot 1 on the host, slot 0 on the other peer.
	/// </summary>
	private void Set2PArrow()
	{
		v3 = Camera_SC.instance.cam.WorldToViewportPoint(Car_SC.Cars[Player.isServer? 1 : 0].ArrowSpot.position);
		// A viewport z of 0 or less means the car is behind the camera, so tracking is turned off.
		s_2P_Arrow.DrivenBy.Tracker.Enable = v3.z > 0 ;
		v3.x -= 0.5f;
		// Moves x to a centred range scaled by aspect. For example, viewport x 0.75 at 16:9 gives
		// 0.25 × 3.556 ≈ 0.889.
		v3.x *= Camera_SC.instance.cam.aspect * 2.0f;
		v3.y -= 0.4f;
		v3.z = 0.0f;
		s_2P_Arrow.DrivenBy.Driver.localPosition = v3;
		
	}
	
	public string GetTimeString(int minutes, int sec, int cents)
	{
		return minutes.ToStringLookup00() + ":" + sec.ToStringLookup00() + ":" + cents.ToStringLookup00();
	}
	
	/// <summary>
	/// Resets Length instead of building a new StringBuilder, so the per-frame clock update reuses
	/// the same buffer.
	/// </summary>
	public void GetTimeString2(int minutes, int sec, int cents)
	{
		stringB.Length = 0;
		stringB.Append(minutes.ToStringLookup00());
		stringB.Append(":");
		stringB.Append(sec.ToStringLookup00());
		stringB.Append(":");
		stringB.Append(cents.ToStringLookup00());
	}
	
	/// <summary>
	/// Pause input is read only while the game is running, so pressing Back inside the pause menu
	/// is not handled here.
	/// </summary>
	public void HandlePause()
	{
		if (!DrakkarTime.Pause)
		{
			if (DrakkarInput.Button(s_Pause, 1, 0) || DrakkarJoypad.Pause() || DrakkarInput.GetBack())
			{
				PlayClick();
				Get_Msg("pause", this);
			}
		}
	}
	
	/// <summary>
	/// The Y prompt is shown only while a joypad is active. Either the sprite or the Y button sends
	/// camSwitch to the camera.
	/// </summary>
	public void HandleCameraSwitch()
	{		
		s_YButton.SetEnable( DrakkarJoypad.JoyPad );

		if (DrakkarInput.Button(s_Camera, 1, 0) || DrakkarJoypad.Y_Down())
			{
				PlayClick();
				Camera_SC.instance.Get_Msg("camSwitch", this);
			}
	}

	/// <summary>
	/// Outside multiplayer the taunt button and its A prompt are turned off.
	/// </summary>
	public void HandleMultiplayerTaunt()
	{
		if(!Player.Multiplayer)
		{
			s_AButton.SetEnable( false );
			s_Taunt.SetEnableButton(false);
			return;
		}

		s_AButton.SetEnable( DrakkarJoypad.JoyPad );
		s_Taunt.SetEnableButton(true);
		if (DrakkarInput.Button(s_Taunt, 1, 0) || DrakkarJoypad.A_Down())
		{
			// The random taunt is played locally first and then sent, so both sides show the same
			// index.
			Car_SC.Cars[Player.LocalPlayer].Params.P1 = UnityEngine.Random.Range(0, Car_SC.Taunts.Length);
			Car_SC.Cars[Player.LocalPlayer].Get_Msg("taunt", this);
			MP_Taunt(Car_SC.Cars[Player.LocalPlayer].Params.P1);
		}

	}

    private void OnApplicationPause(bool pause)
    {
        
        // Only pauses when the race state machine is in RUN, which leaves other states untouched
        // while the app is in the background.
        if ((GameManager_SM.STATES)current_state != GameManager_SM.STATES.RUN)
        {
            return;
        }

        Get_Msg("pause", this);
    }
}
