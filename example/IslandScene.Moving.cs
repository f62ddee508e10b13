using UnityEngine;

/// <summary>
/// The island's player and camera as a scene driven by the game's other controllers holds them
/// (the island itself uses Player's keyboard or touch controller).
/// </summary>
public static partial class IslandScene
{
	/// <summary>
	/// SimplePlayerController in place of the player's own controller; its Awake brings
	/// SimpleCameraController to the main camera, which then leads the camera.
	/// </summary>
	public static void SimpleControllers()
	{
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		player.GetComponent<PlayerTPController>().enabled = false;
		GameObject.FindGameObjectWithTag("MainCamera").GetComponent<MainCameraTPController>().enabled = false;
		Add<SimplePlayerController>(player);
	}

	/// <summary>
	/// PlayerRBController in place of the player's own controller (it frees the Rigidbody itself), and
	/// the touch pad's TouchTPController that it switches off for the keyboard.
	/// </summary>
	public static void RigidbodyController()
	{
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		Add<TouchTPController>(GameObject.Find("PlayerTouchPad"));
		player.GetComponent<PlayerTPController>().enabled = false;
		Add<PlayerRBController>(player);
	}
}
