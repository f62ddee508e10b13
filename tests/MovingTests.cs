using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>Keyboard, touch and the other controllers carry the player (and the boat); the camera follows.</summary>
public class MovingTests
{
	Transform player;
	static Transform Cam { get { return GameObject.FindGameObjectWithTag("MainCamera").transform; } }

	void Start(bool keyboard = true, bool thirdPerson = true)
	{
		Island.Start(keyboard, thirdPerson);
		UnityHost.Run(0.1f); // HouseSpawner has put the player in front of its home
		player = Island.Find("Player").transform;
	}

	static Vector3 Flat(Vector3 v) { return new Vector3(v.x, 0, v.z); }

	/// <summary>Holds an axis at 1 for the seconds; gives the player's level way.</summary>
	Vector3 Hold(string axis, float seconds)
	{
		Vector3 p = player.position;
		UnityHost.SetAxis(axis, 1);
		UnityHost.Run(seconds);
		UnityHost.SetAxis(axis, 0);
		return Flat(player.position - p);
	}

	/// <summary>Presses for one step and follows the jump: gives its height; the player is back on the ground.</summary>
	float Jump(Action press, Action release)
	{
		float ground = player.position.y, top = ground;
		press();
		UnityHost.Step();
		release();
		for (int i = 0; i < 200; i++)
		{
			UnityHost.Step();
			top = Math.Max(top, player.position.y);
		}
		Assert.Equal(ground, player.position.y, 2);
		return top - ground;
	}

	static PointerEventData Drag(GameObject pad, Vector2 by)
	{
		PointerEventData e = new PointerEventData(EventSystem.current) { position = new Vector2(400, 300) };
		pad.GetComponent<IPointerDownHandler>().OnPointerDown(e);
		e.position += by;
		pad.GetComponent<IDragHandler>().OnDrag(e);
		return e;
	}

	[Fact]
	public void KeyboardTurnsTheCameraWalksRunsSneaksJumpsAndSwims()
	{
		Start();
		UnityHost.Run(1f); // the saved settings are applied a second after Start
		SettingsController settings = Island.Find("UIs").GetComponent<SettingsController>();
		settings.sensitivitySlider.value = 2;
		settings.distanceSlider.value = 10;
		UnityHost.SetMousePosition(new Vector3(960, 540, 0));
		Vector3 behind = Flat(Cam.position - player.position);
		Hold("Mouse X", 0.5f); // 25 steps of 50 deg/s x 0.02 s x 2
		Vector3 view = Flat(Cam.position - player.position);
		Assert.InRange(Vector3.Angle(behind, view), 49f, 51f);
		Assert.InRange(view.magnitude, 9.9f, 10.1f);

		Assert.True(Vector3.Dot(Hold("Vertical", 1f).normalized, -view.normalized) > 0.9f); // away from the camera
		Vector3 walk = Hold("Vertical", 1f);
		UnityHost.SetKey(KeyCode.LeftShift, true);
		float run = Hold("Vertical", 1f).magnitude;
		UnityHost.SetKey(KeyCode.LeftShift, false);
		UnityHost.SetKey(KeyCode.LeftControl, true);
		float sneak = Hold("Vertical", 1f).magnitude;
		UnityHost.SetKey(KeyCode.LeftControl, false);
		Assert.Equal(3.5f, walk.magnitude, 1);
		Assert.InRange(run, 8.5f, 8.8f); // 2.5 times, from the step after Shift goes down
		Assert.InRange(sneak, 1.7f, 1.9f); // half, likewise
		Assert.InRange(Jump(() => UnityHost.SetButton("Jump", true), () => UnityHost.SetButton("Jump", false)), 1.8f, 2.1f);

		// From the shore out to sea: below the water height the player swims, slower, and Space strokes up.
		player.position = IslandScene.Center - view.normalized * 415 + Vector3.up * IslandScene.GroundHeight;
		UnityHost.Run(0.5f);
		Assert.False(Player.underWater);
		Hold("Vertical", 3f);
		Assert.True(Player.underWater);
		Assert.True(player.GetComponent<Animator>().GetBool("swim"));
		Assert.Equal(2.5f, Hold("Vertical", 1f).magnitude, 1);
		float y = player.position.y;
		UnityHost.SetKey(KeyCode.Space, true);
		UnityHost.Run(0.5f);
		Assert.True(player.position.y > y + 0.5f);
		Island.NoExceptions();
	}

	[Fact]
	public void FirstPersonStrafesAndTheCameraTurnsItOnlyWhileTheHudShows()
	{
		Start(true, false);
		Assert.Equal(3.5f, Vector3.Dot(Hold("Horizontal", 1f), player.right), 1);
		Canvas hud = Island.Find("PlayerUI").GetComponent<Canvas>();
		hud.enabled = false; // as a dialogue hides it
		Quaternion look = Cam.rotation;
		UnityHost.SetKey(KeyCode.L, true);
		UnityHost.Run(0.5f);
		Assert.True(Quaternion.Angle(look, Cam.rotation) < 0.1f);
		hud.enabled = true;
		UnityHost.Run(0.5f);
		UnityHost.SetKey(KeyCode.L, false);
		Assert.True(Quaternion.Angle(look, Cam.rotation) > 45f);
		Vector3 walk = Hold("Vertical", 1f); // the player takes the camera's heading as it walks
		Assert.True(Vector3.Dot(walk.normalized, Flat(Cam.forward).normalized) > 0.95f);
		Island.NoExceptions();
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void ADragOnTheTouchPadWalksAndTheJumpButtonJumps(bool thirdPerson)
	{
		Start(false, thirdPerson);
		GameObject pad = Island.Find("PlayerTouchPad");
		Vector3 p = player.position, ahead = player.forward;
		PointerEventData e = Drag(pad, new Vector2(0, 50)); // past the dead zone, short of running
		UnityHost.Run(1f);
		pad.GetComponent<IPointerUpHandler>().OnPointerUp(e);
		Assert.Equal(3.5f, Vector3.Dot(player.position - p, ahead), 1);
		p = player.position; // a touch without a drag stands still
		pad.GetComponent<IPointerDownHandler>().OnPointerDown(e);
		UnityHost.Run(0.5f);
		pad.GetComponent<IPointerUpHandler>().OnPointerUp(e);
		Assert.True(Vector3.Distance(p, player.position) < 0.01f);
		PointerDown jump = Island.Find("JumpButton").GetComponent<PointerDown>();
		float height = Jump(() => jump.OnPointerDown(e), () => jump.OnPointerUp(e));
		Assert.True(height > 1f);
		if (thirdPerson)
		{
			// A swim and back: the next touch jump is as high as the first.
			Vector3 home = player.position;
			player.position = IslandScene.Center + new Vector3(0, IslandScene.WaterHeight, -445); // out at sea
			UnityHost.Run(1f);
			Assert.True(Player.underWater);
			player.position = home;
			UnityHost.Run(1f);
			Assert.Equal(height, Jump(() => jump.OnPointerDown(e), () => jump.OnPointerUp(e)), 2);

			PlayerHealth.hp = 0; // death stops the touch pad
			UnityHost.Step();
			Assert.False(pad.GetComponent<TouchTPController>().enabled);
		}
		else
		{
			// A finger dragged up the middle of the screen lowers the camera a little, as the mouse does.
			float y = Cam.position.y;
			UnityHost.SetTouches(new Touch { position = new Vector2(960, 540), deltaPosition = new Vector2(0, 1), phase = TouchPhase.Moved });
			UnityHost.Run(0.1f);
			UnityHost.SetTouches();
			Assert.InRange(y - Cam.position.y, 0.1f, 1f);
		}
		Island.NoExceptions();
	}

	[Fact]
	public void ThePlayerStartsAndComesHomeOnATerrainSetLower()
	{
		Island.Start();
		UnityHost.RegisterScene(1, "Island", () =>
		{
			IslandScene.Build();
			GameObject.Find("Terrain").transform.position = Vector3.down * 5;
			GameObject.Find("HouseSpawner").GetComponent<HouseSpawner>().enabled = false;
		});
		UnityHost.LoadScene(1);
		UnityHost.Step();
		player = Island.Find("Player").transform;
		Assert.Equal(IslandScene.GroundHeight - 5, player.position.y, 1);
		Island.Find("HouseSpawner").GetComponent<HouseSpawner>().enabled = true;
		UnityHost.Run(0.1f); // the player is at home, on the ground
		float ground = IslandScene.Height(player.position.x, player.position.z) - 5;
		Assert.InRange(player.position.y, ground - 0.2f, ground + 0.2f);
		Island.NoExceptions();
	}

	[Fact]
	public void SimpleControllersWalkFromTheirCameraAndJump()
	{
		Start();
		IslandScene.SimpleControllers();
		UnityHost.Run(0.5f);
		Assert.Equal(4f, Vector3.Distance(Cam.position, player.TransformPoint(0, 1, 0)), 1);
		Vector3 walk = Hold("Vertical", 1f);
		Assert.Equal(4f, Vector3.Dot(walk, Flat(Cam.forward).normalized), 1);
		Assert.True(Jump(() => UnityHost.SetButton("Jump", true), () => UnityHost.SetButton("Jump", false)) > 1.5f);
		Island.NoExceptions();
	}

	[Fact]
	public void RigidbodyControllerPushesThePlayerAndJumps()
	{
		Start();
		IslandScene.RigidbodyController();
		UnityHost.Run(0.5f);
		Assert.False(Island.Find("PlayerTouchPad").GetComponent<TouchTPController>().enabled);
		Vector3 p = player.position;
		UnityHost.SetKey(KeyCode.W, true);
		UnityHost.Run(1f);
		UnityHost.SetKey(KeyCode.W, false);
		UnityHost.Run(1f);
		Assert.True(Vector3.Dot(player.position - p, Flat(Cam.forward).normalized) > 5f);
		UnityHost.SetKey(KeyCode.D, true);
		UnityHost.Run(1f);
		UnityHost.SetKey(KeyCode.D, false);
		Assert.True(Vector3.Dot(player.forward, Flat(Cam.right).normalized) > 0.9f); // it turns to the right
		Assert.True(Jump(() => UnityHost.SetKey(KeyCode.Space, true), () => UnityHost.SetKey(KeyCode.Space, false)) > 5f);
		Island.NoExceptions();
	}

	[Fact]
	public void SeasonKeysSwapSpringAndWinterAndTheBoatPadSteersTheBoat()
	{
		Start(false);
		Controller seasons = Island.Find("Seasons").GetComponent<Controller>();
		foreach (KeyCode key in new[] { KeyCode.E, KeyCode.Q })
		{
			UnityHost.SetKey(key, true);
			UnityHost.Step();
			UnityHost.SetKey(key, false);
			UnityHost.Step();
			Assert.Equal(key == KeyCode.E, seasons.winter.activeSelf);
			Assert.Equal(key == KeyCode.Q, seasons.spring.activeSelf);
		}

		UnityHost.Run(2f); // the boat has gone to the first dock
		GameObject boat = GameObject.FindGameObjectWithTag("playerBoat");
		UnityHost.Run(3f); // the boat first waits at the dock
		boat.GetComponent<PlayerBoat>().Sailing(true); // as the boat's flowchart boards it
		Vector3 b = boat.transform.position;
		PointerEventData e = Drag(Island.Find("BoatTouchPad"), new Vector2(0, 100));
		UnityHost.Run(2f);
		Assert.True(boat.transform.position.z - b.z > 1f);
		Assert.Equal(b.x, boat.transform.position.x, 2);
		Island.Find("BoatTouchPad").GetComponent<IPointerUpHandler>().OnPointerUp(e);
		Drag(Island.Find("BoatTouchPad"), new Vector2(100, 0));
		UnityHost.Run(0.5f);
		Assert.True(boat.transform.forward.x > 0.1f); // turned to the right
		Island.NoExceptions();
	}
}
