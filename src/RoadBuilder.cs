/*
 * Assembles a race track by chaining prefab road pieces end to end, either drawn at random from
 * Inspector settings or replayed from a TrackDescriptor asset, then adds props, obstacles,
 * bonuses, a skybox, fog and lighting. Build drives the layout: SpawnChunk instantiates each piece
 * at the previous piece's NextLink, gathers its spline nodes into nodeList and queues its meshes
 * for static batching, and Build links the pieces through Prev and Next. The prop, obstacle and
 * bonus passes walk chunkList, so they must run after Build. In the editor, piece choices and the
 * props and obstacles passed to AddPropToList and AddObstacleToList can be recorded, and SaveTrack
 * writes them out as a descriptor that Build can later replay.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Drakkar;
public class RoadBuilder : MonoBehaviour
{	
	/// <summary>
	/// Set in Awake; the last RoadBuilder to wake overwrites it.
	/// </summary>
	public static RoadBuilder instance;
	public static int propCreateCounter;
	/// <summary>
	/// BuildBonuses resets both multiplayer fields when Player.Multiplayer is set.
	/// </summary>
	public static int multiplayerBonusType;
	public static bool multiplayerMaxBonuses;
	
	/// <summary>
	/// Build fills these from the first six Items of the start piece.
	/// </summary>
	[HideInInspector]public Transform[] StartPoints=new Transform[6];
	public TrackDescriptor CreateFromFile;
	public float RoadLength=1000f;
	/// <summary>
	/// Probability, tested once per piece together with IsNotTooComplex, that a curve is placed
	/// instead of a straight or slope piece.
	/// </summary>
	[Range(0,1)]public float CurveChance=0.3f;
	/// <summary>
	/// Bound on the signed running sum of CurveValue; once the sum reaches +MaxCurve or -MaxCurve,
	/// the next curve is forced to the opposite list.
	/// </summary>
	[Range(0,180)]public float MaxCurve=90f;
	/// <summary>
	/// GetSuitableCurve accepts only curves whose absolute CurveValue lies between LimitCurveFrom
	/// and LimitCurveTo; slopes only curve when LimitCurveTo is at least 30.
	/// </summary>
	[Range(0,90)]public float LimitCurveFrom=0f;
	[Range(0,90)]public float LimitCurveTo=90f;
	/// <summary>
	/// Cap on the summed absolute CurveValue since the last straight piece; while it is exceeded,
	/// no new curve is started.
	/// </summary>
	[Range(0,900)]public float CurveComplexity=200f;
	public Skybox_Settings SkyboxSettings;
	public Pieces_Config PieceConfig;
	public RoadVariation UphillSettings,DownhillSettings,TunnelSettings;
	public Prop_Settings PropSettings;
	public Bonus_Settings BonusSettings;
	
	public string MapToLoad;
	public string SaveAsDescriptor=String.Empty;
	
	
	/// <summary>
	/// Counts pieces placed by the main loop plus the finish piece; the start and closing pieces
	/// are not counted. In descriptor mode it indexes CreateFromFile.Chunks.
	/// </summary>
	[HideInInspector]public int currentNumberOfPieces=0;
	/// <summary>
	/// Spawned pieces in spawn order, so chunkList[0] is the start piece; CleanUp empties it at the
	/// end of Awake.
	/// </summary>
	[HideInInspector]public List<GameObject> chunkList;
	/// <summary>
	/// Spline nodes of every piece in spawn order; Build turns them into Path.
	/// </summary>
	[HideInInspector]public List<Transform> nodeList;
	public DrakkarPath Path;
	/// <summary>
	/// Filled only in the editor outside play mode when SaveAsDescriptor is set; SaveTrack
	/// serializes them.
	/// </summary>
	[HideInInspector]public List<ChunkDef> recordedChunks;
	[HideInInspector]public List<PropDef> recordedOuterProps;
	[HideInInspector]public List<PropDef> recordedMiddleProps;
	[HideInInspector]public List<PropDef> recordedInnerProps;
	[HideInInspector]public List<PropDef> recordedTrackProps;
	public List<PropDef> recordedObstacles;
	
	[HideInInspector] public GameObject[] SemaforiRossi,SemaforiVerdi;
	[HideInInspector]public Sequencer Partenza;
	
	//statics combining
	internal int staticBatchCount=0;
	internal int staticBatchIndex=0;
	/// <summary>
	/// staticBatchCount holds the summed vertex count of the meshes queued here, which
	/// EnlistForBatching keeps under 64000 before combining them under lastCombiner.
	/// </summary>
	public List<GameObject> staticBatch=new List<GameObject>();
	internal GameObject lastCombiner;
	
	//prop counters
	internal int outPropCounter=0;
	/// <summary>
	/// These counters, outPropCounter included, are reset in BuildProps and passed by ref to every
	/// chunk in turn, so each chunk's call starts from the value the previous chunk left.
	/// </summary>
	internal int middlePropCounter=0;
	internal int innerPropCounter=0;
	internal int trackPropCounter=0;
	internal int obstaclesCounter=0;
	
	/// <summary>
	/// startCrowd comes from a "Crowd" child of the start piece if it has one, endCrowd from the
	/// "Applause" child of the finish piece.
	/// </summary>
	internal AudioSource startCrowd,endCrowd;
	
	
	/// <summary>
	/// Running totals that Clear resets: length against RoadLength, signed curve sum against
	/// MaxCurve, and complexity against CurveComplexity.
	/// </summary>
	float currentLength=0;
	float currentCurveValue=0;
	float currentComplexity=0;
	/// <summary>
	/// Starts as a zero-size box at the origin, so the box ChainNodeList grows with Encapsulate
	/// also contains the world origin.
	/// </summary>
	[HideInInspector]public Bounds PathBounds=new Bounds(Vector3.zero,Vector3.zero);
	[HideInInspector]public Transform finishCamera;
	/// <summary>
	/// Holds the last piece spawned inside the main loop; the closing slope or tunnel piece and the
	/// finish piece are not assigned here.
	/// </summary>
	[HideInInspector] public RoadChunk finishChunk;
	int i;
	/// <summary>
	/// Where the next piece is placed: the builder's own transform at first, then the NextLink of
	/// the last spawned piece.
	/// </summary>
	Transform _transform;
	/// <summary>
	/// The run the generator is in: NORMAL, UPHILL, DOWNHILL or TUNNEL.
	/// </summary>
	CHUNK_TYPE currentFilter;
	RoadChunk oldChunk;
	/// <summary>
	/// Length in pieces drawn for the current slope or tunnel run, and the number of pieces placed
	/// in it so far.
	/// </summary>
	int expectedVariationDuration;
	int currentVariationCount;
	
	/// <summary>
	/// Scratch references that SpawnChunk overwrites with the new instance and its RoadChunk; Build
	/// reads rc right after each spawn.
	/// </summary>
	GameObject go;
	RoadChunk rc;
	
	
	
	
	
	/// <summary>
	/// A descriptor chosen through Player overrides the Inspector one, and its flag is cleared so
	/// it applies to one load only. Without a descriptor nothing is built here, and chunkList[0]
	/// must already exist from an earlier build.
	/// </summary>
	void Awake()
	{
		instance=this;
		
		ResourcesList.Load();
		
		if(Player.LoadLevelFromPlayer)
		{
			CreateFromFile=ResourcesList.LoadTrackDescriptor(Player.SaveGame.CurrentLevel);
			Player.LoadLevelFromPlayer=false;
		}
		
		if(CreateFromFile!=null)
		{
			// This hidden object is the root for the first static batch.
			lastCombiner=new GameObject();
			lastCombiner.hideFlags=HideFlags.HideInHierarchy;
			// Build fills chunkList, which the prop, obstacle and bonus passes walk;
			// CombineAllStatics then combines whatever is still queued.
			Build();
			BuildProps();
			BuildObstacles();
			BuildBonuses();
			LoadSkybox();
			CombineAllStatics();
		}
		
		// The path goes online only when it has some length.
		if(Path!=null) if(Path.Length>0) Path.online=true;
		// Build spawns PieceConfig.Start first, so its Sequencer sits on chunkList[0].
		Partenza=chunkList[0].GetComponent(typeof(Sequencer)) as Sequencer;
		
		// Empties chunkList and nodeList; the spawned objects stay in the scene.
		CleanUp();
		
	}
	
	/// <summary>
	/// Does nothing outside play mode.
	/// </summary>
	void CombineAllStatics()
	{
		if(!Application.isPlaying) return;
		if(lastCombiner!=null && staticBatchCount>0)
		{
			// Walked backwards so RemoveAt does not shift entries not yet checked; destroyed
			// objects compare equal to null in Unity and are dropped before combining.
			for(int i=staticBatch.Count-1;i>=0;i--) if(staticBatch[i]==null)
			{
				Debug.Log("era null");
				staticBatch.RemoveAt(i);
			}
			StaticBatchingUtility.Combine(staticBatch.ToArray(),lastCombiner);
		}
		// Runs even when there was no batch to combine.
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Props, obstacles and bonuses are cleared first because they are reached through the pieces
	/// in chunkList; DestroyImmediate removes the pieces at once, also in the editor.
	/// </summary>
	public void Clear()
	{
		ClearProps();
		ClearObstacles();
		ClearBonuses();
		PathBounds.SetMinMax(Vector3.zero,Vector3.zero);
		
		foreach(GameObject f in chunkList) DestroyImmediate(f);
		Path=null;
		
		chunkList.Clear();
		nodeList.Clear();
		
		if(recordedChunks==null) recordedChunks=new List<ChunkDef>();
		recordedChunks.Clear();
		
		staticBatch.Clear();
		
		currentNumberOfPieces=0;
		currentLength=0;
		currentCurveValue=0;
		currentComplexity=0;
	}
	
	public void ClearProps()
	{
		// Each chunkList entry is expected to carry a RoadChunk.
		foreach(GameObject f in chunkList) (f.GetComponent(typeof(RoadChunk)) as RoadChunk).ClearProps();
		if(recordedOuterProps!=null) recordedOuterProps.Clear();
		if(recordedMiddleProps!=null) recordedMiddleProps.Clear();
		if(recordedInnerProps!=null) recordedInnerProps.Clear();
		if(recordedTrackProps!=null) recordedTrackProps.Clear();
	}
	
	public void ClearObstacles()
	{
		foreach(GameObject f in chunkList) (f.GetComponent(typeof(RoadChunk)) as RoadChunk).ClearObstacles();
		recordedObstacles.Clear();
	}
	
	public void ClearBonuses()
	{
		foreach(GameObject f in chunkList) (f.GetComponent(typeof(RoadChunk)) as RoadChunk).ClearBonuses();
	}
	
	/// <summary>
	/// Records only in the editor outside play mode with SaveAsDescriptor set; type and index are
	/// stored as bytes, so values above 255 wrap around.
	/// </summary>
	public void AddChunkToList(CHUNK_TYPE type,int index)
	{
		if(Application.isPlaying) return;
		if(SaveAsDescriptor!=String.Empty)
		{
			ChunkDef item=new ChunkDef();
			item.type=(byte)type;
			item.index=(byte)index;
			recordedChunks.Add(item);
		}
	}
	
	/// <summary>
	/// The rotation is passed to DataTypes.FloatToByte with a 0 to 360 range; a type outside the
	/// four cases below is not recorded.
	/// </summary>
	public void AddPropToList(PROPS_TYPE type,int index,float rot)
	{
		PropDef item=new PropDef();
		item.index=(byte)index;
		item.rot=DataTypes.FloatToByte(rot,0,360);
		
		switch(type)
		{
		case PROPS_TYPE.OUTER:
			recordedOuterProps.Add(item);
		break;
		case PROPS_TYPE.MIDDLE:
			recordedMiddleProps.Add(item);
		break;
		case PROPS_TYPE.INNER:
			recordedInnerProps.Add(item);
		break;
		case PROPS_TYPE.TRACK:
			recordedTrackProps.Add(item);
		break;
		}
	}
	
	/// <summary>
	/// Packed like AddPropToList, with no play-mode check.
	/// </summary>
	public void AddObstacleToList(int index,float rot)
	{
		PropDef item=new PropDef();
		item.index=(byte)index;
		item.rot=DataTypes.FloatToByte(rot,0,360);
		
		recordedObstacles.Add(item);
	}
	
	
	
	/// <summary>
	/// Outside play mode, the recording lists are created fresh when saving a descriptor in the
	/// editor and set to null otherwise; in play mode they are left as they are.
	/// </summary>
	public void Build()
	{
		float curveTest=0;
		int typeRandomizer=0;
		
		if(!Application.isPlaying)
		{
			if(Application.isEditor && SaveAsDescriptor!=String.Empty)
			{
				recordedChunks=new List<ChunkDef>();
				recordedOuterProps=new List<PropDef>();
				recordedMiddleProps=new List<PropDef>();
				recordedInnerProps=new List<PropDef>();
				recordedTrackProps=new List<PropDef>();
			}
			else
			{
				recordedChunks=null;
				recordedOuterProps=null;
				recordedMiddleProps=null;
				recordedInnerProps=null;
				recordedTrackProps=null;
			}
		}
		
		// Removes any previous pieces and resets the running totals, creating recordedChunks if it
		// is null.
		Clear();
		
		currentFilter=CHUNK_TYPE.NORMAL;
		_transform=transform;
		// The start piece is not counted in length or piece count, and with oldChunk null the
		// first looped piece gets no Prev.
		SpawnChunk(PieceConfig.Start);
		if(rc.transform.FindChild("Crowd")) startCrowd=rc.transform.FindChild("Crowd").audio;
		
		// The start piece needs at least six Items.
		for(i=0;i<6;i++) StartPoints[i]=rc.Items[i].transform;
		
		oldChunk=null;
		// The descriptor's length replaces the Inspector value.
		if(CreateFromFile!=null) RoadLength=CreateFromFile.RoadLength;
		
		// Pieces are added until the summed ChunkLength reaches RoadLength, so the last piece can
		// overshoot it.
		while(currentLength<RoadLength)
		{
			if(!CreateFromFile)
			{
				// curveTest biases the left/right draw: Random.value lies between 0 and 1, so
				// adding -2 makes every test against 0.5 pick left and +2 every test pick right.
				// With MaxCurve 90 and a sum of 100, curveTest is -2 and a left list is used;
				// between the bounds it is 0, an even draw.
				if(currentCurveValue>0)
				{
					if(currentCurveValue>=MaxCurve) curveTest=-2;
					else curveTest=0;
				}
				else
				{
					if(currentCurveValue<=-MaxCurve) curveTest=2;
					else curveTest=0;
				}
				
				switch(currentFilter)
				{
				// A curve is tried first; otherwise the uphill, downhill and tunnel starts are
				// tested in turn with separate draws, so with each Chance at 0.2 a downhill start
				// gets 0.8 × 0.2 = 0.16 of the non-curve picks.
				case CHUNK_TYPE.NORMAL:
					//new curve
					if(IsNotTooComplex() && UnityEngine.Random.value<CurveChance)
					{
						
						if(UnityEngine.Random.value+curveTest<0.5f)
							go=GetSuitableCurve(PieceConfig.Curve_L,CHUNK_TYPE.CURVE_L,LimitCurveFrom);
						else
							go=GetSuitableCurve(PieceConfig.Curve_R,CHUNK_TYPE.CURVE_R,LimitCurveFrom);
					}
					
					//normal straight chunk
					else
					{
						// A straight piece ends a bend sequence; complexity is reset before
						// SpawnChunk adds this piece's own absolute CurveValue.
						currentComplexity=0;
						if(UnityEngine.Random.value<UphillSettings.Chance)
						{
							typeRandomizer=UnityEngine.Random.Range(0,PieceConfig.Uphill_Start.Length);
							AddChunkToList(CHUNK_TYPE.START_UPHILL,typeRandomizer);
							go=PieceConfig.Uphill_Start[typeRandomizer];
							currentFilter=CHUNK_TYPE.UPHILL;
							// The integer Random.Range excludes its maximum, so +1 makes Max
							// reachable: Min 2 and Max 4 give a run of 2, 3 or 4 pieces before the
							// end piece.
							expectedVariationDuration=UnityEngine.Random.Range(UphillSettings.Min,UphillSettings.Max+1);
							currentVariationCount=0;
						}
						
						else if(UnityEngine.Random.value<DownhillSettings.Chance)
						{
							typeRandomizer=UnityEngine.Random.Range(0,PieceConfig.Downhill_Start.Length);
							AddChunkToList(CHUNK_TYPE.START_DOWNHILL,typeRandomizer);
							go=PieceConfig.Downhill_Start[typeRandomizer];
							currentFilter=CHUNK_TYPE.DOWNHILL;
							expectedVariationDuration=UnityEngine.Random.Range(DownhillSettings.Min,DownhillSettings.Max+1);
							currentVariationCount=0;
						}
						
						else if(UnityEngine.Random.value<TunnelSettings.Chance)
						{
							typeRandomizer=UnityEngine.Random.Range(0,PieceConfig.Tunnel_Start.Length);
							AddChunkToList(CHUNK_TYPE.TUNNEL_START,typeRandomizer);
							go=PieceConfig.Tunnel_Start[typeRandomizer];
							currentFilter=CHUNK_TYPE.TUNNEL;
							expectedVariationDuration=UnityEngine.Random.Range(TunnelSettings.Min,TunnelSettings.Max+1);
							currentVariationCount=0;
						}
						
						else
						{
							typeRandomizer=UnityEngine.Random.Range(0,PieceConfig.Normals.Length);
							AddChunkToList(CHUNK_TYPE.NORMAL,typeRandomizer);
							go=PieceConfig.Normals[typeRandomizer];
						}
					}
					
				break;
				case CHUNK_TYPE.UPHILL:
					// Once the run reaches its drawn length an end piece is placed and the
					// generator returns to NORMAL; curve pieces count toward the run length too.
					if(currentVariationCount>=expectedVariationDuration)
					{
						typeRandomizer=UnityEngine.Random.Range(0,PieceConfig.Uphill_End.Length);
						AddChunkToList(CHUNK_TYPE.END_UPHILL,typeRandomizer);
						go=PieceConfig.Uphill_End[typeRandomizer];
						currentFilter=CHUNK_TYPE.NORMAL;
					}
					else
					{
						// Slope curves are not filtered through GetSuitableCurve, so any index in
						// the array can be picked.
						if(LimitCurveTo>=30f && IsNotTooComplex() && UnityEngine.Random.value<CurveChance)
						{
							if(UnityEngine.Random.value+curveTest<0.5f)
							{
								typeRandomizer=UnityEngine.Random.Range(0,PieceConfig.Uphill_Curve_L.Length);
								AddChunkToList(CHUNK_TYPE.UPHILL_L,typeRandomizer);
								go=PieceConfig.Uphill_Curve_L[typeRandomizer];
							}
							else
							{
								typeRandomizer=UnityEngine.Random.Range(0,PieceConfig.Uphill_Curve_R.Length);
								AddChunkToList(CHUNK_TYPE.UPHILL_R,typeRandomizer);
								go=PieceConfig.Uphill_Curve_R[typeRandomizer];
							}
						}
						else
						{
							currentComplexity=0;
							typeRandomizer=UnityEngine.Random.Range(0,PieceConfig.Uphill.Length);
							AddChunkToList(CHUNK_TYPE.UPHILL,typeRandomizer);
							go=PieceConfig.Uphill[typeRandomizer];
						}
						currentVariationCount++;
					}
				break;
				case CHUNK_TYPE.DOWNHILL:
					if(currentVariationCount>=expectedVariationDuration)
					{
						typeRandomizer=UnityEngine.Random.Range(0,PieceConfig.Downhill_End.Length);
						AddChunkToList(CHUNK_TYPE.END_DOWNHILL,typeRandomizer);
						go=PieceConfig.Downhill_End[typeRandomizer];
						currentFilter=CHUNK_TYPE.NORMAL;
					}
					else
					{
						if(LimitCurveTo>=30f && IsNotTooComplex() && UnityEngine.Random.value<CurveChance)
						{
							if(UnityEngine.Random.value+curveTest<0.5f)
							{
								typeRandomizer=UnityEngine.Random.Range(0,PieceConfig.Downhill_Curve_L.Length);
								AddChunkToList(CHUNK_TYPE.DOWNHILL_L,typeRandomizer);
								go=PieceConfig.Downhill_Curve_L[typeRandomizer];
							}
							else
							{
								typeRandomizer=UnityEngine.Random.Range(0,PieceConfig.Downhill_Curve_R.Length);
								AddChunkToList(CHUNK_TYPE.DOWNHILL_R,typeRandomizer);
								go=PieceConfig.Downhill_Curve_R[typeRandomizer];
							}
						}
						else
						{
							currentComplexity=0;
							typeRandomizer=UnityEngine.Random.Range(0,PieceConfig.Downhill.Length);
							AddChunkToList(CHUNK_TYPE.DOWNHILL,typeRandomizer);
							go=PieceConfig.Downhill[typeRandomizer];
						}
						currentVariationCount++;
					}
				break;
				case CHUNK_TYPE.TUNNEL:
					if(currentVariationCount>=expectedVariationDuration)
					{
						typeRandomizer=UnityEngine.Random.Range(0,PieceConfig.Tunnel_End.Length);
						AddChunkToList(CHUNK_TYPE.TUNNEL_END,typeRandomizer);
						go=PieceConfig.Tunnel_End[typeRandomizer];
						currentFilter=CHUNK_TYPE.NORMAL;
					}
					else
					{
						// Tunnel curves pass a lower limit of 0, so only LimitCurveTo restricts
						// them.
						if(IsNotTooComplex() && UnityEngine.Random.value<CurveChance)
						{
							if(UnityEngine.Random.value+curveTest<0.5f)
							go=GetSuitableCurve(PieceConfig.Tunnel_Curve_L,CHUNK_TYPE.TUNNEL_L,0);
							else
							go=GetSuitableCurve(PieceConfig.Tunnel_Curve_R,CHUNK_TYPE.TUNNEL_R,0);
						}
						else
						{
							currentComplexity=0;
							typeRandomizer=UnityEngine.Random.Range(0,PieceConfig.Tunnel.Length);
							AddChunkToList(CHUNK_TYPE.TUNNEL,typeRandomizer);
							go=PieceConfig.Tunnel[typeRandomizer];
						}
						currentVariationCount++;
					}
				break;
				}
			}
			
			//loading from descriptor
			else
			{
				
				// Stops when the recorded pieces run out, even short of RoadLength; currentFilter
				// stays NORMAL in this mode, so the closing switch below adds nothing.
				if(currentNumberOfPieces>=CreateFromFile.Chunks.Length)break;
				
				// Type and index come from the record at the current piece count.
				int pieceindex=CreateFromFile.Chunks[currentNumberOfPieces].index;
				switch((CHUNK_TYPE)CreateFromFile.Chunks[currentNumberOfPieces].type)
				{
				case CHUNK_TYPE.NORMAL:
					AddChunkToList(CHUNK_TYPE.NORMAL,pieceindex);
					go=PieceConfig.Normals[pieceindex];
				break;
				case CHUNK_TYPE.CURVE_L:
					AddChunkToList(CHUNK_TYPE.CURVE_L,pieceindex);
					go=PieceConfig.Curve_L[pieceindex];
				break;
				case CHUNK_TYPE.CURVE_R:
					AddChunkToList(CHUNK_TYPE.CURVE_R,pieceindex);
					go=PieceConfig.Curve_R[pieceindex];
				break;
				case CHUNK_TYPE.START_DOWNHILL:
					AddChunkToList(CHUNK_TYPE.START_DOWNHILL,pieceindex);
					go=PieceConfig.Downhill_Start[pieceindex];
				break;
				case CHUNK_TYPE.DOWNHILL:
					AddChunkToList(CHUNK_TYPE.DOWNHILL,pieceindex);
					go=PieceConfig.Downhill[pieceindex];
				break;
				case CHUNK_TYPE.DOWNHILL_L:
					AddChunkToList(CHUNK_TYPE.DOWNHILL_L,pieceindex);
					go=PieceConfig.Downhill_Curve_L[pieceindex];
				break;
				case CHUNK_TYPE.DOWNHILL_R:
					AddChunkToList(CHUNK_TYPE.DOWNHILL_R,pieceindex);
					go=PieceConfig.Downhill_Curve_R[pieceindex];
				break;
				case CHUNK_TYPE.END_DOWNHILL:
					AddChunkToList(CHUNK_TYPE.END_DOWNHILL,pieceindex);
					go=PieceConfig.Downhill_End[pieceindex];
				break;
				case CHUNK_TYPE.END_UPHILL:
					AddChunkToList(CHUNK_TYPE.END_UPHILL,pieceindex);
					go=PieceConfig.Uphill_End[pieceindex];
				break;
				case CHUNK_TYPE.START_UPHILL:
					AddChunkToList(CHUNK_TYPE.START_UPHILL,pieceindex);
					go=PieceConfig.Uphill_Start[pieceindex];
				break;
				case CHUNK_TYPE.TUNNEL:
					AddChunkToList(CHUNK_TYPE.TUNNEL,pieceindex);
					go=PieceConfig.Tunnel[pieceindex];
				break;
				case CHUNK_TYPE.TUNNEL_END:
					AddChunkToList(CHUNK_TYPE.TUNNEL_END,pieceindex);
					go=PieceConfig.Tunnel_End[pieceindex];
				break;
				case CHUNK_TYPE.TUNNEL_L:
					AddChunkToList(CHUNK_TYPE.TUNNEL_L,pieceindex);
					go=PieceConfig.Tunnel_Curve_L[pieceindex];
				break;
				case CHUNK_TYPE.TUNNEL_R:
					AddChunkToList(CHUNK_TYPE.TUNNEL_R,pieceindex);
					go=PieceConfig.Tunnel_Curve_R[pieceindex];
				break;
				case CHUNK_TYPE.TUNNEL_START:
					AddChunkToList(CHUNK_TYPE.TUNNEL_START,pieceindex);
					go=PieceConfig.Tunnel_Start[pieceindex];
				break;
				case CHUNK_TYPE.UPHILL:
					AddChunkToList(CHUNK_TYPE.UPHILL,pieceindex);
					go=PieceConfig.Uphill[pieceindex];
				break;
				case CHUNK_TYPE.UPHILL_L:
					AddChunkToList(CHUNK_TYPE.UPHILL_L,pieceindex);
					go=PieceConfig.Uphill_Curve_L[pieceindex];
				break;
				case CHUNK_TYPE.UPHILL_R:
					AddChunkToList(CHUNK_TYPE.UPHILL_R,pieceindex);
					go=PieceConfig.Uphill_Curve_R[pieceindex];
				break;
				}
				
				// The same fog values are copied on every iteration; a FogManager must be on this
				// GameObject.
				FogManager fog=this.GetComponent(typeof(FogManager)) as FogManager;
				fog.FogColor=CreateFromFile.FogSettings.FogColor;
				fog.FogScale=CreateFromFile.FogSettings.FogScale;
				fog.FogOffset=CreateFromFile.FogSettings.FogOffset;
				fog.Ambient=CreateFromFile.FogSettings.Ambient;
				fog.FloorLight=CreateFromFile.FogSettings.FloorLight;
				fog.CloudsMinInfluence=CreateFromFile.FogSettings.CloudsMin;
				fog.CloudsMaxInfluence=CreateFromFile.FogSettings.CloudsMax;
			}
			// SpawnChunk sets go and rc to the new instance, which the lines below read.
			SpawnChunk(go);
			currentNumberOfPieces++;
			
			currentLength+=rc.ChunkLength;
			finishChunk=rc;
			currentCurveValue+=rc.CurveValue;
			
			// Doubly links each looped piece to the one before it.
			rc.Prev=oldChunk;
			if(oldChunk!=null) oldChunk.Next=rc;
			
			oldChunk=rc;
		}
		
		// Closes a slope or tunnel still open when the length ran out; this piece is not counted
		// in length or piece count and is not linked through Prev and Next.
		switch(currentFilter)
		{
		case CHUNK_TYPE.DOWNHILL:
			typeRandomizer=UnityEngine.Random.Range(0,PieceConfig.Downhill_End.Length);
			AddChunkToList(CHUNK_TYPE.END_DOWNHILL,typeRandomizer);
			go=PieceConfig.Downhill_End[typeRandomizer];
			SpawnChunk(go);
		break;
		case CHUNK_TYPE.UPHILL:
			typeRandomizer=UnityEngine.Random.Range(0,PieceConfig.Uphill_End.Length);
			AddChunkToList(CHUNK_TYPE.END_UPHILL,typeRandomizer);
			go=PieceConfig.Uphill_End[typeRandomizer];
			SpawnChunk(go);
		break;
		case CHUNK_TYPE.TUNNEL:
			typeRandomizer=UnityEngine.Random.Range(0,PieceConfig.Tunnel_End.Length);
			AddChunkToList(CHUNK_TYPE.TUNNEL_END,typeRandomizer);
			go=PieceConfig.Tunnel_End[typeRandomizer];
			SpawnChunk(go);
		break;
		}
		
		
		// The finish piece must have an "Applause" child, and its Items[0] marks the finish
		// camera.
		SpawnChunk(PieceConfig.Finish);
		endCrowd=rc.transform.FindChild("Applause").audio;
		
		finishCamera=rc.Items[0].transform;
		
		
		
		currentNumberOfPieces++;
		currentLength+=rc.ChunkLength;
		
		// Nodes are turned to face their successors before the path is built from the full ordered
		// list.
		AlignNodes();
		
		this.Path=new DrakkarPath();
		this.Path.Init(nodeList.ToArray());
		
		
		
		
	}
	
	/// <summary>
	/// Each RoadChunk gets its own CleanUp, then the lists are emptied and a collection is forced;
	/// recordedChunks must not be null here.
	/// </summary>
	void CleanUp()
	{
		foreach(GameObject f in chunkList) (f.GetComponent(typeof(RoadChunk)) as RoadChunk).CleanUp();
		chunkList.Clear();
		nodeList.Clear();
		recordedChunks.Clear();
		
		if(recordedOuterProps!=null) recordedOuterProps.Clear();
		if(recordedMiddleProps!=null) recordedMiddleProps.Clear();
		if(recordedInnerProps!=null) recordedInnerProps.Clear();
		if(recordedTrackProps!=null) recordedTrackProps.Clear();
		
		GC.Collect();
	}
	
	/// <summary>
	/// Uses UnityEditor.AssetDatabase, so it only works in the editor, and needs a Build run with
	/// SaveAsDescriptor set so the recording lists exist. The stored length is Path.Length, fog
	/// comes from the FogManager, light from the object tagged "Main Light" and bonus limits from
	/// the Inspector.
	/// </summary>
	public void SaveTrack()
	{
		if(SaveAsDescriptor==String.Empty) return;
		TrackDescriptor d=ScriptableObject.CreateInstance(typeof(TrackDescriptor)) as TrackDescriptor;
		d.RoadLength=Path.Length;
		d.Chunks=recordedChunks.ToArray();
		d.OuterProps=recordedOuterProps.ToArray();
		d.MiddleProps=recordedMiddleProps.ToArray();
		d.InnerProps=recordedInnerProps.ToArray();
		d.TrackProps=recordedTrackProps.ToArray();
		d.Obstacles=recordedObstacles.ToArray();
		d.PathBounds=PathBounds;
		// The nodes seen from above, in whole units; TrackIconGenerator centres the icon vertically
		// on 1600, so the points are moved there.
		d.MiniPath=new Vector2[Path.NodesNum];
		// Example: a node at x 12.4, z -30.6 with a bounds centre z of -100 gives (12, 1669),
		// since -30.6 + 100 + 1600 = 1669.4.
		for(int n=0;n<Path.NodesNum;n++)
			d.MiniPath[n]=new Vector2(Mathf.Round(Path.Nodes[n].point.x),Mathf.Round(Path.Nodes[n].point.z-PathBounds.center.z+1600));
		FogManager fog=this.GetComponent(typeof(FogManager)) as FogManager;
		d.FogSettings=new Fog_Settings();
		d.FogSettings.FogColor=fog.FogColor;
		d.FogSettings.FogScale=fog.FogScale;
		d.FogSettings.FogOffset=fog.FogOffset;
		d.FogSettings.Ambient=fog.Ambient;
		d.FogSettings.FloorLight=fog.FloorLight;
		d.FogSettings.CloudsMin=fog.CloudsMinInfluence;
		d.FogSettings.CloudsMax=fog.CloudsMaxInfluence;
		d.FogSettings.EnvMap=fog.EnvMap;
		d.SkyboxFile=SkyboxSettings.SkyboxFile;
		Light l=GameObject.FindWithTag("Main Light").light;
		d.LightDirection=l.transform.eulerAngles;
		d.LightColor=l.color;
		d.LightIntensity=l.intensity;
		d.Bonus_MinChunk=BonusSettings.MinChunkNumber;
		d.Bonus_MaxChunk=BonusSettings.MaxChunkNumber;
		d.Bonus_MinPerChunk=BonusSettings.MinBonusesPerChunk;
		d.Bonus_MaxPerChunk=BonusSettings.MaxBonusesPerChunk;
		UnityEditor.AssetDatabase.CreateAsset(d,"Assets/Resources/Tracks/"+SaveAsDescriptor+".asset");
	}
	
	public void LoadSkybox()
	{
		FogManager fog=this.GetComponent(typeof(FogManager)) as FogManager;
		// With an empty Inspector filename and no descriptor, there is no skybox to load.
		if(SkyboxSettings.SkyboxFile==String.Empty && CreateFromFile==null) return;
		// Skips loading when a skybox and its driver already exist, so repeated calls do not
		// duplicate it.
		if(SkyboxSettings.currentObject && SkyboxSettings.CurrentDriver) return;
		
		// The descriptor's filename replaces the Inspector one.
		if(CreateFromFile!=null) SkyboxSettings.SkyboxFile=CreateFromFile.SkyboxFile;
		
		// Loads the prefab from Resources/Skyboxes, then the field is replaced by the instantiated
		// copy.
		SkyboxSettings.currentObject=Resources.Load<GameObject>("Skyboxes/"+SkyboxSettings.SkyboxFile);
		if(!SkyboxSettings.currentObject){ Debug.LogError("Missing Skybox or invalid filename!"); return;}
		SkyboxSettings.currentObject=Instantiate(SkyboxSettings.currentObject) as GameObject;
		// Parented to SkyboxPlace with zero local offset and rotation.
		SkyboxSettings.currentObject.transform.parent=SkyboxSettings.SkyboxPlace;
		SkyboxSettings.currentObject.transform.localPosition=Vector3.zero;
		SkyboxSettings.currentObject.transform.localRotation=Quaternion.identity;
		SkyboxSettings.CurrentDriver=SkyboxSettings.currentObject.GetComponent(typeof(Skybox_Driver)) as Skybox_Driver;
		
		// The environment map and main light come from the descriptor only.
		if(CreateFromFile!=null)
		{
			fog.EnvMap=CreateFromFile.FogSettings.EnvMap;
			fog.UpdateFog();
			Light l=GameObject.FindWithTag("Main Light").light;
			l.transform.rotation=Quaternion.Euler(CreateFromFile.LightDirection);
			l.color=CreateFromFile.LightColor;
			l.intensity=CreateFromFile.LightIntensity;
		}
	}
	
	void AlignNodes()
	{
		// Each node turns to face the next one; the last node keeps its rotation.
		for(int i=0;i<nodeList.Count-1;i++)
		{
			nodeList[i].LookAt(nodeList[i+1],Vector3.up);
		}
	}
	
	void ChainNodeList(RoadChunk rc)
	{
		// Called from SpawnChunk, so node order follows spawn order and the bounds grow with each
		// node.
		foreach(Transform f in rc.SplineNodes)
		{
			PathBounds.Encapsulate(f.position);
			nodeList.Add(f);
		}
	}
	
	bool IsNotTooComplex()
	{
		// Equality still passes: with a cap of 200, a third 90-degree curve is allowed after 180,
		// but after 270 none is.
		return (currentComplexity<=CurveComplexity);
	}
	
	GameObject GetSuitableCurve(GameObject[] curves,CHUNK_TYPE type,float limitFrom)
	{
		int curveRandomizer=UnityEngine.Random.Range(0,curves.Length);
		int tries=0;
		// This retries until it finds a curve whose absolute CurveValue lies between limitFrom and
		// LimitCurveTo, 100 times at most: if no entry in the array falls in that range, the last
		// curve drawn is taken.
		while(tries++<100 && (Mathf.Abs((curves[curveRandomizer].GetComponent(typeof(RoadChunk)) as RoadChunk).CurveValue)>LimitCurveTo ||
		Mathf.Abs((curves[curveRandomizer].GetComponent(typeof(RoadChunk)) as RoadChunk).CurveValue)<limitFrom)) 
			curveRandomizer=UnityEngine.Random.Range(0,curves.Length); 
		// Records the index actually returned, after any retries.
		AddChunkToList(type,curveRandomizer);
		return curves[curveRandomizer];
	}
	
	void SpawnChunk(GameObject chunk)
	{
		// The new piece sits at the previous NextLink and is parented under the builder.
		go=Instantiate(chunk,_transform.position,_transform.rotation) as GameObject;
		go.transform.parent=this.transform;
		chunkList.Add(go);
		rc=go.GetComponent(typeof(RoadChunk)) as RoadChunk;
		rc.builder=this;
		ChainNodeList(rc);
		// Every piece adds its absolute CurveValue, straights included.
		currentComplexity+=Mathf.Abs(rc.CurveValue);
		// The next piece attaches to this one's NextLink.
		_transform=rc.NextLink;
		
		List<GameObject> staticItems=new List<GameObject>();
		Component[] rends=go.GetComponentsInChildren(typeof(Renderer));
		
		foreach(Renderer rend in rends)
		{
			// Renderers on layer 18 are left out of batching; all others are queued.
			if(rend.gameObject.layer!=18) staticItems.Add(rend.gameObject);
		}
		
		if(staticItems.Count>0) EnlistForBatching(staticItems);
		staticItems.Clear();
		staticItems=null;
	}
	
	public void BuildProps()
	{
		ClearProps();
		
		// Random mode: each chunk places the four prop layers from PropSettings with their
		// population values.
		if(CreateFromFile==null)
		{
			foreach(GameObject f in chunkList)
			{
				(f.GetComponent(typeof(RoadChunk)) as RoadChunk).BuildProps(PropSettings.OuterPropsPopulation,PropSettings.OuterProps,PROPS_TYPE.OUTER);
				(f.GetComponent(typeof(RoadChunk)) as RoadChunk).BuildProps(PropSettings.MiddlePropsPopulation,PropSettings.MiddleProps,PROPS_TYPE.MIDDLE);
				(f.GetComponent(typeof(RoadChunk)) as RoadChunk).BuildProps(PropSettings.InnerPropsPopulation,PropSettings.InnerProps,PROPS_TYPE.INNER);
				(f.GetComponent(typeof(RoadChunk)) as RoadChunk).BuildProps(PropSettings.TrackPropsPopulation,PropSettings.TrackProps,PROPS_TYPE.TRACK);
			}
		}
		else
		{
			// Descriptor mode also rebuilds obstacles here, because BuildObstacles does nothing
			// when a descriptor is set.
			ClearObstacles();
			outPropCounter=middlePropCounter=innerPropCounter=trackPropCounter=obstaclesCounter=0;
			
			foreach(GameObject f in chunkList)
			{
				(f.GetComponent(typeof(RoadChunk)) as RoadChunk).BuildPropsFromDescriptor(CreateFromFile,PropSettings.OuterProps,PROPS_TYPE.OUTER,ref outPropCounter);
				(f.GetComponent(typeof(RoadChunk)) as RoadChunk).BuildPropsFromDescriptor(CreateFromFile,PropSettings.MiddleProps,PROPS_TYPE.MIDDLE,ref middlePropCounter);
				(f.GetComponent(typeof(RoadChunk)) as RoadChunk).BuildPropsFromDescriptor(CreateFromFile,PropSettings.InnerProps,PROPS_TYPE.INNER,ref innerPropCounter);
				(f.GetComponent(typeof(RoadChunk)) as RoadChunk).BuildPropsFromDescriptor(CreateFromFile,PropSettings.TrackProps,PROPS_TYPE.TRACK,ref trackPropCounter);
				(f.GetComponent(typeof(RoadChunk)) as RoadChunk).BuildObstaclesFromDescriptor(CreateFromFile,PropSettings.Obstacles,ref obstaclesCounter);
			}
		}
	}
	
	public void EnlistForBatching(List<GameObject> list)
	{
		int vertexLen=0;
		MeshFilter mf=null;
		foreach(GameObject go in list)
		{
			mf=go.GetComponent(typeof(MeshFilter)) as MeshFilter;
			if(mf!=null && mf.sharedMesh!=null)
			{
				vertexLen=mf.sharedMesh.vertexCount;
				// Example: with 60000 vertices queued, a 5000-vertex mesh would reach 65000, so
				// the current batch is combined, a new combiner starts and the mesh opens it at
				// 5000.
				if(staticBatchCount+vertexLen<64000)
				{
					staticBatchCount+=vertexLen;
					staticBatch.Add(go);
				}
				else
				{
					// Outside play mode both calls return at once, so the count keeps growing and
					// items stay queued.
					CombineAllStatics();
					InitStaticCombiner();
					staticBatchCount+=vertexLen;
					staticBatch.Add(go);
				}
			}
		}
	}
	
	void InitStaticCombiner()
	{
		// This combiner is not hidden from the hierarchy the way the one Awake creates is.
		if(!Application.isPlaying) return;
		staticBatchCount=0;
		staticBatch.Clear();
		lastCombiner=new GameObject();
	}
	
	public void BuildObstacles()
	{
		// Only random mode places obstacles here.
		if(CreateFromFile==null)
		{
			ClearObstacles();
			foreach(GameObject f in chunkList)
			{
				(f.GetComponent(typeof(RoadChunk)) as RoadChunk).BuildObstacles(PropSettings.ObstaclesPopulation,PropSettings.Obstacles);
			}
		}
	}
	public void BuildBonuses()
	{
		// Descriptor values overwrite the Inspector bonus settings.
		if(CreateFromFile!=null)
		{
			BonusSettings.MinChunkNumber=CreateFromFile.Bonus_MinChunk;
			BonusSettings.MaxChunkNumber=CreateFromFile.Bonus_MaxChunk;
			BonusSettings.MinBonusesPerChunk=CreateFromFile.Bonus_MinPerChunk;
			BonusSettings.MaxBonusesPerChunk=CreateFromFile.Bonus_MaxPerChunk;
		}
		
		int ChunkBonusCounter=0;
		
		
		int skipChunks;
		// Multiplayer uses a fixed gap of 6 and resets the shared multiplayer fields; single
		// player draws one gap, inclusive of MaxChunkNumber, for the whole track.
		if(Player.Multiplayer)
		{
			multiplayerBonusType=0;
			multiplayerMaxBonuses=false;
			skipChunks=6;
		}
		else skipChunks=UnityEngine.Random.Range(BonusSettings.MinChunkNumber,BonusSettings.MaxChunkNumber+1);
		
		ClearBonuses();
		foreach(GameObject f in chunkList)
		{
			// Example with a gap of 6: pieces 0 to 5 raise the counter, piece 6 gets bonuses and
			// resets it, and piece 13 is next; the start piece counts as piece 0.
			if(ChunkBonusCounter>=skipChunks)
			{
				ChunkBonusCounter=0;
				(f.GetComponent(typeof(RoadChunk)) as RoadChunk).BuildBonuses(BonusSettings);
			}
			else
				ChunkBonusCounter++;
		}
	}
	
	void OnDrawGizmos()
	{
		
		// Draws lines between consecutive nodes; after Awake runs CleanUp, nodeList is empty and
		// nothing is drawn.
		if(nodeList!=null) if(nodeList.Count>0) for(int i=1;i<nodeList.Count;i++)
		Gizmos.DrawLine(nodeList[i-1].position,nodeList[i].position);
		
	}
	
}
