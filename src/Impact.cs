using UnityEngine;

/// <summary>
/// An explosion or shock wave: it hits the cars it reaches, except its owner, once, on the first
/// frame after it is spawned (the spawner sets the owner after enabling it), then switches itself
/// off for the spawner to reuse.
/// </summary>
public class Impact : MonoBehaviour
{
	public float Radius = 5f;
	public float Life = 1f;
	/// <summary>
	/// The share of speed a hit car keeps.
	/// </summary>
	public float SpeedKept = 0.3f;
	public float Push = 2f;

	internal Car_SC owner;
	private bool done;
	private float life;

	void OnEnable()
	{
		done = false;
		life = 0f;
	}

	void Update()
	{
		if (!done)
			Hit();
		life += Time.deltaTime;
		if (life >= Life)
			gameObject.SetActive(false);
	}

	/// <summary>
	/// Ghosting cars (another layer) are not reached.
	/// </summary>
	void Hit()
	{
		done = true;
		Vector3 pos = transform.position;
		foreach (Collider c in Physics.OverlapSphere(pos, Radius, 1 << Car_SC.CARS_LAYER))
		{
			Car_SC car = c.GetComponent(typeof(Car_SC)) as Car_SC;
			if (!car || car == owner)
				continue;
			if (car.HasShield())
			{
				if (car.PlayerNumber == Player.LocalPlayer)
				{
					Player.SaveGame.TotalShieldDamage++;
					Achievements.CheckShieldDamage();
				}
				continue;
			}
			car._rigidbody.velocity *= SpeedKept;
			Vector3 away = car._transform.position - pos;
			away.y = 0f;
			car._transform.position += away.normalized * Push;
			car.hitByMissile = true;
			// Nothing a car does after its finish counts.
			if (!owner || owner.finished)
				continue;
			owner.hitCars++;
			if (owner.PlayerNumber == Player.LocalPlayer)
			{
				Player.SaveGame.TotalCombat++;
				Achievements.CheckCombat();
			}
		}
	}
}
