using System;
using System.Collections.Generic;
using UnityEngine;

namespace Drakkar
{
	/// <summary>
	/// Pooled spawning: a prefab's instances are reused once they have switched themselves off. After
	/// each spawn, tr and mono are the spawned object's transform and script.
	/// </summary>
	public class D_MainSpawner : MonoBehaviour
	{
		public static D_MainSpawner instance;

		internal Transform tr;
		internal MonoBehaviour mono;
		private Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>();

		void Awake()
		{
			instance = this;
		}

		public static GameObject spawn(GameObject g)
		{
			return spawn(g, null);
		}

		public static GameObject spawn(GameObject g, Transform t)
		{
			List<GameObject> pool;
			if (!instance.pools.TryGetValue(g, out pool))
			{
				pool = new List<GameObject>();
				instance.pools[g] = pool;
			}
			pool.RemoveAll(delegate(GameObject o) { return o == null; });
			GameObject go = pool.Find(delegate(GameObject o) { return !o.activeSelf; });
			if (go != null)
			{
				if (t != null)
				{
					go.transform.position = t.position;
					go.transform.rotation = t.rotation;
				}
				go.SetActive(true);
			}
			else
			{
				go = (t != null ? Instantiate(g, t.position, t.rotation) : Instantiate(g)) as GameObject;
				pool.Add(go);
			}
			instance.tr = go.transform;
			instance.mono = go.GetComponent<MonoBehaviour>();
			return go;
		}

		public static GameObject spawnAndParent(GameObject g, Transform t)
		{
			GameObject go = spawn(g, t);
			go.transform.parent = t;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
			return go;
		}

		public static void clear()
		{
			if (!instance)
				return;
			foreach (List<GameObject> pool in instance.pools.Values)
				foreach (GameObject go in pool)
					if (go != null)
						Destroy(go);
			instance.pools.Clear();
		}
	}

	/// <summary>
	/// Marks a prefab field whose object is spawned through D_MainSpawner.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class SpawnableAttribute : Attribute
	{
	}
}
