/*
 * Moves a missile along the road path at a fixed speed. Each physics step snaps it back onto the
 * path and banks it to the road surface found by a downward raycast. The root follows the path
 * while the Model child slides sideways toward enemyRail. Setup needs sender already set. Enabling
 * and disabling add it to and remove it from the game manager's active list.
 */
using UnityEngine;

public class Missile : MonoBehaviour {
		
	internal PathPosition pathPosition;
	public Transform Model;
	public LayerMask RoadLayer;
	internal Car_SC sender;
	
	internal GameObject _gameObject;
	internal float pathLength;
	internal Transform _transform;
	internal float enemyRail;
	
	private float Velocity;
	private DrakkarPath path;
	private Vector3 v3;
	private Vector3 pos;
	private float rotX;
	private float rotY;
	private float rotZ;
	private float fRotZ;
	private float vers;
	private RaycastHit hit;
	private MissileHead head;
	private float currentLife;
	private AudioSource sound;
	
	public float MaxLife = 10;
	
	void Awake () {
		_gameObject = gameObject;
		_transform = transform;
		head = Model.GetComponent(typeof(MissileHead)) as MissileHead;
		fRotZ = 0;
		GameManager_SC.LowEngine += MSG_LowEngine;
		sound = audio;
	}
	
	void MSG_LowEngine()
	{
		GameManager_SC.LowEngine -= MSG_LowEngine;
		_gameObject.SetActive(false);
	}
	
	void OnEnable () {
		currentLife = 0;
		if(GameManager_SC.instance && GameManager_SC.instance.ActiveMissiles != null)
			GameManager_SC.instance.ActiveMissiles.Add(this);
	}
	
	void OnDisable () {
		if(GameManager_SC.instance && GameManager_SC.instance.ActiveMissiles != null)
			GameManager_SC.instance.ActiveMissiles.Remove(this);
	}
	
	// Launch Misile
	public void Setup(ref PathPosition pPos, float vel)
	{
		Velocity = vel;
		pathPosition.lastNode = pPos.lastNode;
		
		if(path == null) path = RoadBuilder.instance.Path;
		
		v3 = _transform.position;
		pos = v3;
		
		path.GetPositionOnPath(ref pathPosition, ref v3);
		_transform.position = v3;
		
		pathLength = path.GetPosition(ref pathPosition, pos);
		
		rotY = path.GetSplineOrientation(ref pathPosition.lastNode, v3, 20);
		rotX = path.GetSplinePitch(ref pathPosition.lastNode, v3, 20);
		_transform.rotation = Quaternion.Euler(rotX, rotY, 0);
		fRotZ = 0;
		if (Physics.Raycast(v3+Vector3.up, Vector3.down, out hit, 2, RoadLayer.value))
		{
			vers = Vector3.Dot(hit.normal, _transform.right);
			// Bank angle: the acos of the normal's y gives the slope, so a normal y of 0.966 gives
			// about 15 degrees. The sign depends on the normal's side of the right axis.
			fRotZ = Mathf.Acos(hit.normal.y) * Mathf.Rad2Deg;
			fRotZ *= (vers >= 0 ? -1 : 1);
		}
		_transform.Rotate(0, 0, fRotZ, Space.World);
		
		// Model keeps the launch point in the root's local frame, so the missile starts where it
		// was fired and not on the path centre.
		Model.localPosition = _transform.InverseTransformPoint(pos);
		
		if(!sender.IsPolePosition())
		{
			Car_SC nextCar = sender.GetNextCar();
			if(nextCar.stalled)
				enemyRail = Model.localPosition.x;
			else
				enemyRail = sender.GetNextCar().WheelSet.relativeDistanceFromPath;
		}
		else
			enemyRail = Model.localPosition.x;
		
		// The lateral target is clamped to plus or minus 8.7.
		enemyRail = Mathf.Clamp(enemyRail, -8.7f, 8.7f);
		sound.volume = Player.SaveGame.Options.Sfx;
	}
	
	void FixedUpdate () {
		v3 = Model.localPosition;
		// The lerp factor is fixedDeltaTime*3. At a 0.02 s step, each step closes 6% of the
		// remaining sideways gap.
		v3.x = Mathf.Lerp(v3.x, enemyRail, Time.fixedDeltaTime*3);
		Model.localPosition = v3;
		
		v3 = _transform.position;
		path.GetPositionOnPath(ref pathPosition, ref v3);
		pathLength = path.GetPosition(ref pathPosition);
		
		rotY = path.GetSplineOrientation(ref pathPosition.lastNode, v3, 20);
		rotX = path.GetSplinePitch(ref pathPosition.lastNode, v3, 20);
		_transform.rotation = Quaternion.Euler(rotX, rotY, 0);
		
		rotZ=0;
		if (Physics.Raycast(v3+Vector3.up, Vector3.down, out hit, 2, RoadLayer.value))
		{
			vers = Vector3.Dot(hit.normal, _transform.right);
			rotZ = Mathf.Acos(hit.normal.y) * Mathf.Rad2Deg;
			rotZ *= (vers >= 0 ? -1 : 1);
		}
		// The bank angle is smoothed with a factor of fixedDeltaTime*25. At 0.02 s this closes
		// half the gap each step.
		fRotZ = Mathf.Lerp(fRotZ, rotZ, Time.fixedDeltaTime*25);
		_transform.Rotate(0, 0, fRotZ, Space.World);
		
		_transform.position = v3 + _transform.forward * (Velocity*Time.fixedDeltaTime);
		currentLife += Time.fixedDeltaTime;
		// The missile also detonates near the path end. With 100 nodes, that happens once lastNode
		// reaches 98.
		if(currentLife >= MaxLife || pathPosition.lastNode > path.Nodes.Length-3)
			head.Detonate(_transform);
		
		sound.volume = Player.SaveGame.Options.Sfx;
	}
	
	void OnDrawGizmos()
	{
		if(!Application.isPlaying)
			return;
		
		Gizmos.color = Color.magenta;
		v3 = transform.position;
		path.GetPositionOnPath(ref pathPosition, ref v3);
		Gizmos.DrawLine(Model.position, transform.position);
		Gizmos.DrawSphere(v3, 1);
	}
}
