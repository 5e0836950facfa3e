/*
 * Handles the missile's trail, its particles and its explosion. Detonate spawns the high- or
 * low-quality explosion according to the saved option and makes the sender its owner. It then
 * disables the missile's object. OnDisable clears the effects and clears the sender's missile
 * reference.
 */
using UnityEngine;
using Drakkar;

public class MissileHead : MonoBehaviour {
	
	public Missile MissileControl;
	[Spawnable] public GameObject Explosion;
	[Spawnable] public GameObject ExplosionHigh;
	
	private Car_SC car;
	private TrailRenderer _trail;
	private ParticleSystem _particles;
	private Impact missImp;
	private float trailTime;
	private float emissionRate;
	private Transform _transform;
	
	void Awake()
	{
		_transform = transform;
		_trail = GetComponent(typeof(TrailRenderer)) as TrailRenderer;
		_particles = GetComponent(typeof(ParticleSystem)) as ParticleSystem;
		trailTime = _trail.time;
		emissionRate = _particles.emissionRate;
	}
	
	public void ClearFX()
	{
		_particles.Clear(true);
		_trail.time = 0;
		_particles.emissionRate = 0;
	}
	
	void OnEnable()
	{
		_trail.time = trailTime;
		// The trail length comes back at once, but emission only comes back after 0.1 s. ClearFX
		// zeroes both, and the values saved in Awake restore them.
		Tweener.DelayCall(this, delegate(float t) {
			_particles.emissionRate = emissionRate;
		}, 0.1f);
	}
	
	void OnDisable()
	{
		ClearFX();
		if(MissileControl.sender)
			MissileControl.sender.missile = null;
	}
	
	public void Detonate(Transform t)
	{
		if(Player.SaveGame.Options.HighQuality)
		{
			if(ExplosionHigh)
			{
				D_MainSpawner.spawnAndParent(ExplosionHigh, t);
				missImp = D_MainSpawner.instance.mono as Impact;
				missImp.owner = MissileControl.sender;
			}
		}
		else
		{
			if(Explosion)
			{
				D_MainSpawner.spawnAndParent(Explosion, t);
				missImp = D_MainSpawner.instance.mono as Impact;
				missImp.owner = MissileControl.sender;
			}
		}
		
		MissileControl._gameObject.SetActive(false);
	}
	
	void OnTriggerEnter(Collider coll)
	{	
		switch(coll.gameObject.layer)
		{
		case Car_SC.CARS_LAYER:
			car = coll.GetComponent(typeof(Car_SC)) as Car_SC;
			// A missile passes through the car that fired it. Any other car detonates it at that
			// car's transform.
			if(car != MissileControl.sender)
				Detonate(car._transform);
			break;
		
		case 13:
			Detonate(_transform);
			break;
		}
	}
}
