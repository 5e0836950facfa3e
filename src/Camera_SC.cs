using UnityEngine;
using Drakkar;

/// <summary>
/// The race camera: it follows the local player's car; "camSwitch" cycles its views.
/// </summary>
public class Camera_SC : State_Controller
{
	public static Camera_SC instance;
	public static bool FPView;
	public static bool AdvancedView;

	public GameObject SubHolder;
	public Camera cam;
	internal int FollowingPlayerNumber;

	protected override void SC_Awake()
	{
		instance = this;
		cam = camera;
		FollowingPlayerNumber = Player.LocalPlayer;
	}
}
