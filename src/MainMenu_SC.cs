/*
 * Runs the main menu: it builds the paged track-selection grid, unlocks tracks in blocks of five
 * as earlier tracks are won, and carries two-player lobby traffic over either Unity networking or
 * Google Play Games real-time rooms. Outgoing messages all pass through MPSendMessage. It sends a
 * named RPC on NView, or a byte packet whose first byte is an opcode looked up by name in
 * MsgOpCodes and whose remainder is a length-prefixed UTF-8 parameter. Incoming Play Games packets
 * are only queued by the event handler and are dispatched later by ProcessGPGMessages to the same
 * methods the RPC path calls. PopulateOpCodes must run before anything is sent, and match state is
 * shared through static Player fields.
 */
using UnityEngine;
using System.Collections;
using Drakkar;

///////////////////////////////////////////////////////////////////////////
// MainMenu_SC
///////////////////////////////////////////////////////////////////////////
// Control state machine specialized.
///////////////////////////////////////////////////////////////////////////

public class MainMenu_SC
    : State_Controller
{
	// Static status
	// ----------------------------	
    static public bool isPirated;
    static public bool Mogaregistered;
	
	// Editor varaibles
	// ----------------------------
	public SoundFX Click;
	public SoundFX Music;

	public GameObject MainMenuGroup;
	public GameObject CustomizationGroup;
	public GameObject LevelGroup;
	/// <summary>
	/// Prefab cloned once per track by SetupLevelPanel; each clone must carry a TrackIconGenerator.
	/// </summary>
	public GameObject TrackIcon;
	
	public LayerMask GUIMask;
	public FogManager fogManager;
	
	
	// Public variables
	// ---------------------------
	public static MainMenu_SC instance = null;
	/// <summary>
	/// Slot offsets for one page of six icons, three per row in two rows. Index i % 6 picks the
	/// slot. The values are scaled in place by SetupLevelPanel only on its first run, so repeat
	/// calls do not compound the scaling.
	/// </summary>
	private Vector3[] TIcon = new Vector3[6] {
		new Vector3(-0.9f, 0.28f, 0f), 
		new Vector3(0.1f, 0.28f, 0f), 
		new Vector3(1.1f, 0.28f, 0f), 
		new Vector3(-1.1f, -0.35f, 0f), 
		new Vector3(-0.1f, -0.35f, 0f), 
		new Vector3(0.9f, -0.35f, 0f)};
		
	/// <summary>
	/// Offset of one page. x is overwritten with the viewport width, so icon i is shifted by (i /
	/// 6) page widths.
	/// </summary>
	private Vector3 page = new Vector3(1,0,0);	
	internal Vector2 oldTouch;
	internal System.Action deselectTrack;
	internal Scroll2DViewport levelScroller;
	/// <summary>
	/// Replaced in SetupLevelPanel by the 14 page sprites of the SelectLevelGUI table, which
	/// SelectLevelPage indexes 0 to 13.
	/// </summary>
	internal DrakkarSprite[] levelPages = new DrakkarSprite[14];
	internal AudioManager audioM;
	internal TrackIconGenerator[] iconList;
    
	internal string PlayerName = "Player";
    internal string FoeName = "Player";
    /// <summary>
    /// Holds one opponent id, written by GCPlayerConnected.
    /// </summary>
    internal string[] FoeId = {string.Empty}; 

    
    internal float tutorialTime;
	
	internal NetworkView NView;
    internal bool IStartedGCGame;

    
    internal string invitationID;
    // Private variables
	// ---------------------------
    private int i;
    private Scroll2DViewport levelViewport;
    private bool TrackPanelDone = false;

    /// <summary>
    /// Slots 0 to 7 hold customization fields and slot 8 holds a runner index. The same buffer is
    /// reused for sending and receiving.
    /// </summary>
    private int[] customizationBuffer = new int[9];

    private GameObject go;

    internal System.Collections.Generic.Dictionary<string, byte> MsgOpCodes = new System.Collections.Generic.Dictionary<string, byte>();

    /// <summary>
    /// Filled by the real-time message event and emptied by ProcessGPGMessages. 30 is only the
    /// starting capacity.
    /// </summary>
    private System.Collections.Generic.Queue<byte[]> MsgQueue = new System.Collections.Generic.Queue<byte[]>(30);
    /// <summary>
    /// Opcode-only packet. Byte 1 is never written, so it stays 0 and reads as an empty parameter.
    /// </summary>
    private byte[] justOP = new byte[2];
    /// <summary>
    /// Byte 0 holds the opcode, byte 1 the parameter length, and up to 108 bytes of UTF-8 follow.
    /// The whole array is sent, and bytes past the length are ignored by ExtractMessageParams.
    /// </summary>
    private byte[] parameterOP = new byte[110];
    
    string par;
    string[] a_par;

    private string[] Sep = { "|" };

    #region MENU INTERFACE
    // ---------------
    // MENU INTERFACE
    // ---------------
    public void SetupLevelPanel()
    {
        int trackno = ResourcesList.instance.Tracks.Length;

        levelViewport = LevelGroup.GetComponent(typeof(Scroll2DViewport)) as Scroll2DViewport;

        var aspectratio = LevelGroup.camera.aspect;
        var size = LevelGroup.camera.orthographicSize;
        // Icon scale rises from 0.100 at 4:3 to 0.120 at 16:9 and is clamped outside that range.
        // At 16:10 (aspect 1.6), InverseLerp gives 0.6, so factor is 0.112.
        float factor = 0.100F + (0.020f * Mathf.InverseLerp(4f / 3f, 16f / 9f, aspectratio));


        // 2 × orthographicSize × aspect is the visible width in world units, so snapping by it
        // moves exactly one page. With size 5 and aspect 1.5, a page is 15 units wide.
        levelViewport.SnapFraction.x = size * aspectratio * 2;
        page.x = size * aspectratio * 2;

        // The limit sits at ceil(trackno / 6) page widths. With 14 tracks that is 2 + 1 = 3 pages,
        // or 45 units at a width of 15.
        levelViewport.transform.FindChild("limit").localPosition =
            new Vector3(size * aspectratio * 2 * (trackno / 6 + (trackno % 6 > 0 ? 1 : 0)), 0, 0);

        if (!TrackPanelDone)
        {
            for (i = 0; i < 6; i++)
            {
                // size × aspect is the half-width, so a slot x of -0.9 becomes -0.585 half-widths,
                // and y is scaled by 0.95 of the half-height.
                TIcon[i].x *= size * aspectratio * 0.65f;
                TIcon[i].y *= size * 0.95f;
            }
        }

       
        if (!TrackPanelDone)
        {
            // Icons are created only on the first call. Later calls reuse iconList and only call
            // Setup again, so the track count must not change between calls.
            iconList = new TrackIconGenerator[trackno];
            for (i = 0; i < trackno; i++)
            {
                go = Instantiate(TrackIcon) as GameObject;

                go.transform.localScale = Vector3.one * factor;

                go.transform.parent = levelViewport.Scroller;
                // For i = 7, the icon takes slot 1 on the second page: TIcon[1] + page.
                go.transform.localPosition = TIcon[i % 6] + (i / 6) * page;

                iconList[i] = go.GetComponent(typeof(TrackIconGenerator)) as TrackIconGenerator;
                iconList[i].Setup(i, TrackPanelDone);
            }
        }
        else
        {
            for (i = 0; i < trackno; i++)
            {
                iconList[i].Setup(i, TrackPanelDone);
            }
        }




        TrackPanelDone = true;

        // Fetched again on every call, so SelectLevelPage always works on the current sprites.
        levelPages = D_DrakkarGUI.Table["SelectLevelGUI"].GetSpriteArray("Page1", 14);
    }   

	/// <summary>
	/// Lights the sprite at index fraction and clears the other 13. A value outside 0 to 13 clears
	/// all of them.
	/// </summary>
	public void SelectLevelPage(int fraction)
	{
        for (i = 0; i < 14; i++)
            levelPages[i].SetState((i == fraction) ? 1 : 0);
	}

	
	/// <summary>
	/// Walks the tracks in blocks of five and stops at the first locked track. On the fifth track
	/// of a block (counter == 4), all five must be won to unlock the next block; otherwise the scan
	/// ends. For example, if tracks 0 to 4 are all won, then at i = 4 count is 5, tracks 5 to 9 are
	/// unlocked, and the same scan continues into them.
	/// </summary>
	public void CheckUnlockedLevels()
	{
		int count = 0;
		int counter = 0;

        for (i = 0; i < ResourcesList.instance.Tracks.Length; i++)
        {
            if (Player.LockedTracks[i])
                return;

            if (IsLevelWon(i))
                count++;



            if (counter == 4)
            {
                if (count == 5)
                {
                    UnlockNext5Levels(i);
                    count = 0;
                    counter = 0;
                }
                else
                    return;
            }
            else
                counter++;
		}
	}
	
	/// <summary>
	/// A track with a boss counts only at position 0. Any other track counts at position 2 or
	/// below.
	/// </summary>
	private bool IsLevelWon(int i)
	{
        if (Player.BossList[i].BossPresent)
            return (Player.TrackPosition[i] == 0);
        else
            return (Player.TrackPosition[i] <= 2);
	}
	
    /// <summary>
    /// pos is the last track of a won block, and the five tracks after it are unlocked. Indices are
    /// clamped to the last track, so near the end of the list the last track is written repeatedly
    /// instead of running past the array.
    /// </summary>
    private void UnlockNext5Levels(int pos)
	{
        Achievements.CheckUnlockedTracks(pos);

		pos++;

        DDebug.Log("Unlocked levels from " + pos);



        // The alert appears only when the first track of the new block was still locked, so a
        // block that is already unlocked opens no alert.
        if (Player.LockedTracks[Mathf.Clamp(pos, 0, ResourcesList.instance.Tracks.Length - 1)])
        {
            // Focus is taken from the current GUI so the alert receives input, and
            // "closeNewTracks" is passed to Confirm_SC as the name to call back.
            D_DrakkarGUI.currentGUI.Focus = false;
            Confirm_SC.ShowAlert(DrakkarText.Tables["Menu"][0]["<new_tracks>"], this, "closeNewTracks");
        }


        Player.LockedTracks[Mathf.Clamp(pos, 0, ResourcesList.instance.Tracks.Length - 1)] = false;
		
		pos++;
        Player.LockedTracks[Mathf.Clamp(pos, 0, ResourcesList.instance.Tracks.Length - 1)] = false;
		
		pos++;
        Player.LockedTracks[Mathf.Clamp(pos, 0, ResourcesList.instance.Tracks.Length - 1)] = false;

        pos++;
        Player.LockedTracks[Mathf.Clamp(pos, 0, ResourcesList.instance.Tracks.Length - 1)] = false;

        pos++;
        Player.LockedTracks[Mathf.Clamp(pos, 0, ResourcesList.instance.Tracks.Length - 1)] = false;
	}
	
	public void PlayClick()
	{
		// Channel 0 plays the click, and its volume is then set to the clip volume scaled by the
		// player's Sfx option.
		audioM.PlaySound(Click, 0);
        audioM.SetVolume(0, Click.Volume*Player.SaveGame.Options.Sfx);		
	}
	#endregion
	
    #region LEADERBOARD
    // ---------------
    // LEADERBOARD
    // ---------------
    [System.NonSerialized]
    public string GCLeaderboardID = "YOUR_LEADERBOARD_ID";

    /// <summary>
    /// Removes exactly the handlers GPGAuthenticate adds, so the static Play Games events stop
    /// calling this destroyed menu.
    /// </summary>
    void OnDestroy()
    {
        GPGManager.authenticationSucceededEvent -= GPS_Ok;
        GPGManager.authenticationFailedEvent -= GPS_No;

        GPGMultiplayerManager.onInvitationReceivedEvent -= OnInviteReceived;
        GPGMultiplayerManager.onInvitationInboxCompletedEvent -= OnInvitationCompleted;
        GPGMultiplayerManager.onRoomConnectedEvent -= OnRoomConnected;
        GPGMultiplayerManager.onDisconnectedFromRoomEvent -= OnDisconnectionFromRoom;
        GPGMultiplayerManager.onLeftRoomEvent  -= OnDisconnectionFromRoom;
        GPGMultiplayerManager.onRealTimeMessageReceivedEvent -= OnRealTimeMessageReceived;
    }

    public void GamecenterAuthenticate()
    {
    }

    void ProcessAuthentication(bool success)
    {
    }

    public void GPGAuthenticate()
    {
        

        PlayGameServices.setWelcomeBackToastSettings(GPGToastPlacement.TOP, 0);
        PlayGameServices.authenticate();

        GPGManager.authenticationSucceededEvent += GPS_Ok;
        GPGManager.authenticationFailedEvent += GPS_No;
        GPGMultiplayerManager.onInvitationReceivedEvent += OnInviteReceived;
        GPGMultiplayerManager.onInvitationInboxCompletedEvent += OnInvitationCompleted;
        GPGMultiplayerManager.onRoomConnectedEvent += OnRoomConnected;
        GPGMultiplayerManager.onDisconnectedFromRoomEvent += OnDisconnectionFromRoom;
        GPGMultiplayerManager.onLeftRoomEvent += OnDisconnectionFromRoom;
        GPGMultiplayerManager.onRealTimeMessageReceivedEvent += OnRealTimeMessageReceived;
    }

    void GPS_Ok(string err)
    {
    }

    void GPS_No(string err)
    {
    }
    #endregion


    #region GPG MULTIPLAYER MESSAGING   
    /// <summary>
    /// Keeps the invitation id and opens the Play Games inbox, where the player accepts or
    /// declines.
    /// </summary>
    public void OnInviteReceived(string id)
    {
        invitationID = id;
        GPGMultiplayer.showInvitationInbox();
    }


    /// <summary>
    /// Accepting an invitation makes this device the client. The state machine then receives
    /// "GCconnected".
    /// </summary>
    public void OnInvitationCompleted(bool join)
    {
        if (!join)
            return;
        Player.Multiplayer = true;
        Player.GCMultiplayer = true;
        Player.isServer = false;
        instance.Get_Msg("GCconnected", this);
        Player.ClientReady = true;
    }

    /// <summary>
    /// Only the side that believes it is the server announces itself with its Play Games name. A
    /// peer that also thinks it is server settles the clash in MPImTheServer.
    /// </summary>
    public void OnRoomConnected(GPGRoom room, GPGRoomUpdateStatus status)
    {
        Player.Connected = true;

        Player.GCMultiplayer = true;
        if (Player.isServer)
            instance.MPSendMessage("MPImTheServer", PlayGameServices.getLocalPlayerInfo().name);
    }

    /// <summary>
    /// Only the server side reacts, and Connected is cleared first so a second disconnect event
    /// does nothing.
    /// </summary>
    private void OnDisconnectionFromRoom()
    {
        if (Player.Connected && Player.isServer)
        {
            Player.Connected = false;
            DDebug.Log("Disconnessione GPG!");

            instance.Get_Msg("disconnected", this);
        }
    }

    /// <summary>
    /// Maps each enum member's name to its value, up to OPCODES_NUM. Clearing first lets the method
    /// run again without Add throwing on a duplicate key. The same names serve as RPC method names,
    /// so one string chooses the message on both transports.
    /// </summary>
    public void PopulateOpCodes ()
    {
        MsgOpCodes.Clear();

        for (i = 0; i < (int)MSG_OPCODES.OPCODES_NUM; i++)
            MsgOpCodes.Add(((MSG_OPCODES)i).ToString().Trim(), (byte)i);
    }

    public byte GetOpCode(string method)
    {
        // An unknown name yields 0, the value of whichever opcode is numbered 0.
        return (MsgOpCodes.ContainsKey(method)) ? MsgOpCodes[method] : (byte)0;
    }

    public void FillParamsBytes(ref byte[] arr, string par)
    {
        // Byte 1 takes the UTF-8 length capped at arr.Length - 2, which is 108 for parameterOP,
        // and that many bytes are copied from index 2. For "12", byte 1 is 2 and the text fills
        // bytes 2 and 3. Longer text is cut to its first 108 bytes.
        arr[1] = (byte)Mathf.Min(System.Text.Encoding.UTF8.GetByteCount(par), arr.Length - 2);
        System.Buffer.BlockCopy(System.Text.Encoding.UTF8.GetBytes(par), 0, arr, 2, arr[1]);
    }

    public string ExtractMessageParams(ref byte[] arr)
    {
        if (arr == null || arr.Length < 2)
            return string.Empty;

        // The stored length is clamped to the bytes actually present, so a short packet cannot
        // read past its end.
        int len = Mathf.Min(arr[1], arr.Length - 2);
        return System.Text.Encoding.UTF8.GetString(arr, 2, len);
    }


    public void OnRealTimeMessageReceived(string id, byte[] data)
    {
        // The sender id is not used. Packets are handled only when ProcessGPGMessages is called.
        MsgQueue.Enqueue(data);
    }

    public void ProcessGPGMessages()
    {
        // Drains the whole queue on each call. Empty packets are skipped, byte 0 is read as the
        // opcode, and opcodes without a case are dropped.
        while (MsgQueue.Count > 0)
        {
            byte[] op = MsgQueue.Dequeue();

            if (op == null || op.Length == 0)
                continue;

            switch ((MSG_OPCODES)op[0])
            {
                case MSG_OPCODES.MPImTheServer:
                    MPImTheServer(ExtractMessageParams(ref op));
                    break;
                case MSG_OPCODES.MPGetCustomData:
                    MPGetCustomData(ExtractMessageParams(ref op));
                    break;
                case MSG_OPCODES.MPGetRunnerData:
                    MPGetRunnerData(ExtractMessageParams(ref op));
                    break;
                case MSG_OPCODES.MPLoadMap:
                    MPLoadMap(ExtractMessageParams(ref op));
                    break;
                case MSG_OPCODES.GCDisconnected:
                    GCDisconnected();
                    break;
                default:
                    break;
            }
        }
    }
    #endregion
    

    #region AWARDING
    // -----------
    // AWARDING
    // -----------
    public void GCSendScore()
    {
    }

    void ProcessReportScore(bool success)
    {
    }

    public void ShowLeaderboard()
    {
    }
    #endregion

    #region ACHIEVEMENTS
    // ---------------------
    // ACHIEVEMENTS
    // ---------------------
    

    public void ShowAchievements()
    {
        D_DrakkarGUI.Table["Stats"].Focus = false;

        D_DrakkarGUI.Table["GameOver"].Focus = false;

        AchieView.Show(this);
    }
	
    #endregion

    #region MULTIPLAYER via GAMECENTER
    // ---------------------------
    // GAMECENTER MULTIPLAYER
    // ---------------------------
    private void GCPlayerConnected(string id)
    {
        // The connected player's id is kept as the only entry of FoeId.
        Player.Connected = true;
        FoeId[0] = id;


        DDebug.Log("GCPlayer Connected!");
        DDebug.Log("Player connesso ID: " + id);
    }

    private void GCPlayerDisconnected(string id)
    {
        if (Player.Connected && Player.isServer)
        {
            Player.Connected = false;
            DDebug.Log("Disconnessione GAMECENTER!");

            instance.Get_Msg("disconnected", this);
        }
    }

    /// <summary>
    /// Both branches set GCMultiplayer. Only the client sends its name to the peer.
    /// </summary>
    private void GCConnected (int i)
    {
        instance.Get_Msg("GCmatchOK", this);

        if (Player.isServer)
        {
            Player.GCMultiplayer = true;
            DDebug.Log("Connesso come Server!");
        }
        else
        {
            Player.GCMultiplayer = true;
            instance.MPSendMessage("GCSetClientName", PlayerName);
            DDebug.Log("Connesso come Client!");
        }
    }

    public void MP_SendOtherCustomizationData(Customization_Set cs)
    {
        customizationBuffer[0] = cs.CarType;
        customizationBuffer[1] = cs.Model;
        customizationBuffer[2] = cs.WheelSet;
        customizationBuffer[3] = cs.Skin;
        customizationBuffer[4] = cs.Pearl ? 1 : 0;
        customizationBuffer[5] = cs.MonkeyProp;
        customizationBuffer[6] = cs.Color1;
        customizationBuffer[7] = cs.Color2;

        // The message has the form name + "|" + number list. Slot 8 is not set here, so it carries
        // whatever the last pack or unpack left in it.
        par = cs.Name + Sep[0] + IntArray.ToString(customizationBuffer);
        MPSendMessage("MPGetCustomData", par);
    }

    public void MP_SendRunnerCustomizationData(int n)
    {
        customizationBuffer[0] = Player.RunnersCustom[n].CarType;
        customizationBuffer[1] = Player.RunnersCustom[n].Model;
        customizationBuffer[2] = Player.RunnersCustom[n].WheelSet;
        customizationBuffer[3] = Player.RunnersCustom[n].Skin;
        customizationBuffer[4] = Player.RunnersCustom[n].Pearl ? 1 : 0;
        customizationBuffer[5] = Player.RunnersCustom[n].MonkeyProp;
        customizationBuffer[6] = Player.RunnersCustom[n].Color1;
        customizationBuffer[7] = Player.RunnersCustom[n].Color2;
        // Slot 8 tells the receiver which entry of RunnersCustom to overwrite.
        customizationBuffer[8] = n;

        par = Player.RunnersCustom[n].Name + Sep[0] + IntArray.ToString(customizationBuffer);
        MPSendMessage("MPGetRunnerData", par);
    }

    public void MP_LoadMap(int level)
    {
        // The level travels as decimal text and is parsed back by MPLoadMap.
        MPSendMessage("MPLoadMap", level.ToString());
    }

    [RPC]
    void MPImTheServer(string alias)
    {
        // Settles two self-declared servers. The side whose own name compares greater than the
        // received alias steps down to client, sends its name and moves the state machine on. With
        // "B" against "A", B becomes client and A, comparing "A" with "B", stays server. With
        // equal names, neither side steps down.
        if (Player.isServer && string.Compare(PlayGameServices.getLocalPlayerInfo().name, alias) > 0)
        {
            Player.isServer = false;
            MainMenu_SC.instance.MPSendMessage("GCSetClientName", PlayerName);
            MainMenu_SC.instance.Get_Msg("GCmatchOK", null);
            MainMenu_SC.instance.IStartedGCGame = false;
            MainMenu_SC.instance.Get_Msg("forceCustom", null);
        }
    }

    [RPC]
    void MPGetCustomData(string par)
    {
       // The numbers follow the last separator, so a name may be empty or hold the separator.
       int cut = par.LastIndexOf(Sep[0]);
       // The text before the cut becomes the name, and the number list after it fills
       // customizationBuffer.
       a_par = new string[] { par.Substring(0, cut), par.Substring(cut + 1) };
       IntArray.FromString(a_par[1], ref customizationBuffer);

       Player.OtherPlayerCustom.Name = a_par[0];
       Player.OtherPlayerCustom.CarType = customizationBuffer[0];
       Player.OtherPlayerCustom.Model = customizationBuffer[1];
       Player.OtherPlayerCustom.WheelSet = customizationBuffer[2];
       Player.OtherPlayerCustom.Skin = customizationBuffer[3];
       Player.OtherPlayerCustom.Pearl = customizationBuffer[4] == 1;
       Player.OtherPlayerCustom.MonkeyProp = customizationBuffer[5];
       Player.OtherPlayerCustom.Color1 = customizationBuffer[6];
       Player.OtherPlayerCustom.Color2 = customizationBuffer[7];

       // Tells the server that the peer's car data has arrived. StartLANServer clears this flag.
       Player.ClientReady = true;
       DDebug.Log("RECEIVED CUSTOMIZATION DATA: " + Player.OtherPlayerCustom.Name);
    }

    [RPC]
    void MPGetRunnerData(string par)
    {
        int cut = par.LastIndexOf(Sep[0]);
        a_par = new string[] { par.Substring(0, cut), par.Substring(cut + 1) };
        IntArray.FromString(a_par[1], ref customizationBuffer);

        int runnerIndex = customizationBuffer[8];

        // A runner index outside RunnersCustom discards the whole message.
        if (runnerIndex < 0 || runnerIndex >= Player.RunnersCustom.Length)
            return;

        Player.RunnersCustom[runnerIndex].Name = a_par[0];
        Player.RunnersCustom[runnerIndex].CarType = customizationBuffer[0];
        Player.RunnersCustom[runnerIndex].Model = customizationBuffer[1];
        Player.RunnersCustom[runnerIndex].WheelSet = customizationBuffer[2];
        Player.RunnersCustom[runnerIndex].Skin = customizationBuffer[3];
        Player.RunnersCustom[runnerIndex].Pearl = customizationBuffer[4] == 1;
        Player.RunnersCustom[runnerIndex].MonkeyProp = customizationBuffer[5];
        Player.RunnersCustom[runnerIndex].Color1 = customizationBuffer[6];
        Player.RunnersCustom[runnerIndex].Color2 = customizationBuffer[7];

        DDebug.Log("RECEIVED RUNNER DATA: " + runnerIndex);
    }

    [RPC]
    void MPLoadMap(string par)
    {
        // Parsed as base 10 after trimming. Non-numeric text makes Convert.ToInt32 throw.
        Player.SaveGame.CurrentLevel = System.Convert.ToInt32(par.Trim(), 10);
        Player.LoadLevelFromPlayer = true;

        LoadingManager.Show(ResourcesList.GetMapNameFromTrack(Player.SaveGame.CurrentLevel));
    }

    [RPC]
    void GCDisconnected()
    {
        OnDisconnectionFromRoom();
    }
    
    public void MPSendMessage(string msg)
    {
        // Sends nothing until a peer is connected. The Play Games path sends a two-byte opcode
        // packet, and the other path sends an RPC named msg to the other peers.
        if (!Player.Connected)
            return ;

        if (Player.GCMultiplayer)
        {
            justOP[0] = GetOpCode(msg);
            GPGMultiplayer.sendReliableRealtimeMessageToAll(justOP);
        }
        else
            NView.RPC(msg, RPCMode.Others);
    }

    public void MPSendMessage(string msg, string par)
    {
        if (!Player.Connected)
            return;


        if (Player.GCMultiplayer)
        {
            parameterOP[0] = GetOpCode(msg);
            // parameterOP is shared, so each call overwrites the previous call's opcode and text.
            FillParamsBytes(ref parameterOP, par);
            GPGMultiplayer.sendReliableRealtimeMessageToAll(parameterOP);	
        }
        else
            NView.RPC(msg, RPCMode.Others, par);
    }

    public void Disconnect()
    {
        if (!Player.GCMultiplayer)
            Network.Disconnect();
        else
        {
            DDebug.Log("Disconnessione dal Match");
            // The peer is told before the room is left, because this message cannot be sent after
            // leaving.
            MPSendMessage("GCDisconnected");
            GPGMultiplayer.leaveRoom();
        }
    }
	
    public void StartLANServer()
    {
        // Any earlier connection is dropped first. The server then allows one client on port 25500
        // without NAT punch-through.
        Network.Disconnect();
        Network.incomingPassword = "YOUR_SERVER_PASSWORD";
        Network.InitializeServer(1, 25500, false);
        Player.isServer = true;
        // Cleared so the server waits for the client's customization data, which sets the flag
        // again in MPGetCustomData.
        Player.ClientReady = false;
    }

    /// <summary>
    /// Unity calls this after InitializeServer succeeds.
    /// </summary>
    void OnServerInitialized()
    {
        DDebug.Log("Server Inizializzato");

        UDPServer.Create("MR_Server", "multiplayer");
    }

    void OnPlayerConnected(NetworkPlayer player)
    {
        Player.Connected = true;
        DDebug.Log(player.ipAddress + " connesso!");
    }

    void OnPlayerDisconnected(NetworkPlayer player)
    {
        if (Player.Connected && Player.isServer)
        {
            Player.Connected = false;
            DDebug.Log("Disconnessione!");

            Get_Msg("disconnected", this);
        }

    }

    /// <summary>
    /// Only the client side reacts to losing the server, and Connected is cleared so the message is
    /// raised once.
    /// </summary>
    void OnDisconnectedFromServer(NetworkDisconnection info)
    {
        if (Player.Connected && !Player.isServer)
        {
            Player.Connected = false;
            DDebug.Log("Disconnessione!");

            Get_Msg("disconnected", this);
        }
    }
    #endregion

    public void StartGCGame()
    {
        DDebug.Log("---------> Opening GPG Multiplayer Window");
        // The selector is limited to exactly one opponent, with a minimum and maximum of 1.
        GPGMultiplayer.showPlayerSelector(1, 1);
    }
}
