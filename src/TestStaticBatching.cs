using UnityEngine;

/// <summary>
/// Both methods are empty, yet Unity still calls Update every frame.
/// </summary>
public class TestStaticBatching : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
