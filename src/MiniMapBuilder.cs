/*
 * Draws a scaled-down copy of the road path in a line renderer and moves car and missile pins over
 * it each frame. Start turns the component off unless the path is online. It then builds the line,
 * finds the car the camera follows and reassigns pins for multiplayer. Positions are offset by the
 * first node and multiplied by Scale, so the pins and the line share one frame.
 */
using UnityEngine;

public class MiniMapBuilder : MonoBehaviour 
{
	public static MiniMapBuilder instance;
	public Camera MapCamera;
	public Car_SC Car;
	public Transform MapCameraT;
	public Transform[] CarPin;
	public Transform[] MissilePin;
	public float Scale = 0.2f;
	
	private LineRenderer line;
	private Vector3 v3;
	private Vector3 firstNode;
	
	private DrakkarPath Path;
	
	private int i;
	private int u;
	
	void Awake()
	{
		instance = this;
	}
	
	void Start()
	{
		if(!RoadBuilder.instance.Path.online)
		{
			enabled = false;
			return;
		}
		Rect rect = MapCamera.rect;
		// The height comes from width times aspect times 1.8. With width 0.2 and aspect 1.5, the
		// height becomes 0.54.
		rect.height = rect.width*MapCamera.aspect*1.8f;
		MapCamera.rect = rect;
		
		Path = RoadBuilder.instance.Path;
		line = GetComponent(typeof(LineRenderer)) as LineRenderer;
		BuildMiniMap();
		FindCars();
		
		if(Player.Multiplayer)
		{
			if(Player.LocalPlayer == 1)
			{
				// Pins that should stay hidden are moved 100000 units out on each axis instead of
				// being disabled.
				CarPin[1].localPosition = Vector3.one*100000;
				CarPin[1] = CarPin[0];
				CarPin[0] = CarPin[6];
			}
			else
			{
				CarPin[1].localPosition = Vector3.one*100000;
				CarPin[1] = CarPin[6];
			}
			CarPin[6].localPosition = Vector3.one*100000;
		}
		else
			CarPin[6].gameObject.SetActive(false);
	}
	
	void FindCars()
	{
		Car_SC[] cars = FindObjectsOfType<Car_SC>();
		
		foreach(Car_SC c in cars)
		{
			if(c.IsFollowedByCamera())
			{
				Car = c;
			}
		}
	}
	
	void Update()
	{
		if(!Car || !Car.WheelSet)
			return;
		
		for(i=0;i<GameManager_SC.CarsNumber;i++)
		{
			if(!Car_SC.Cars[i])
				continue;
			v3 = Car_SC.Cars[i].WheelSet.carPos-firstNode;
			v3 *= Scale;
			// The height is flattened to the first node's y, so the pins lie on the line's plane.
			v3.y = firstNode.y;
			
			if(float.IsNaN(v3.x) || float.IsNaN(v3.z))
				continue;
			
			CarPin[i].localPosition = v3;
			CarPin[i].localRotation = Quaternion.identity;
			
			if(Car_SC.Cars[i].IsFollowedByCamera())
			{
				MapCameraT.localPosition = v3;
				MapCameraT.localRotation = Quaternion.Euler(0, Camera_SC.instance._transform.localRotation.eulerAngles.y, 0);
			}
		}
		
		for(i=0;i<5;i++)
			MissilePin[i].position = Vector3.zero;
	
		// i counts the pins placed and u walks the list. The loop stops after three pins, although
		// five were reset to the origin above.
		for(i=0,u=0;i<GameManager_SC.instance.ActiveMissiles.Count;u++)
		{
			v3 = GameManager_SC.instance.ActiveMissiles[u]._transform.position-firstNode;
			v3 *= Scale;
			v3.y = firstNode.y;
			
			if(!float.IsNaN(v3.x) && !float.IsNaN(v3.z))
			{
				MissilePin[i].localPosition = v3;
				MissilePin[i].localRotation = Quaternion.identity;
			}
			
			if(++i>=3)
				break;
		}
	}
	
	void BuildMiniMap()
	{
		line.SetVertexCount(Path.NodesNum);
		
		firstNode = Path.Nodes[0].point;
		
		for(i=0;i<Path.NodesNum;i++)
		{
			v3 = (Path.Nodes[i].point-firstNode)*Scale;
			v3.y = firstNode.y;
			line.SetPosition(i, v3);
		}
	}
}
