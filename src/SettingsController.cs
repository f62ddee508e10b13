/*
 * Keeps the game's settings in static fields that every instance shares, and keeps them in step
 * with the UI widgets, the engine and PlayerPrefs. Start finds the scene objects, links each
 * widget's change event to a setter that stores the value and applies it, hides the settings
 * canvas, and schedules LoadSettings for one second later. LoadSettings reads PlayerPrefs with
 * fallback values, and then Apply copies each value into its widget and calls that widget's
 * setter. CloseSettings and ResetSettings both call Apply and then SaveSettings. Outside the main
 * menu, FixedUpdate polls two PointerDown flags to open or close the panel.
 */
using UnityEngine;
using UnityEngine.UI;

//Controls all game settings
public class SettingsController : MonoBehaviour
{
	//Player prefs initialized by the UI

	//Graphics
	public static bool fullScreen;
	/// <summary>
	/// Index into the scale cases of SetResolution, where 0 is 100% and 6 is 40%, in steps of 10%.
	/// </summary>
	public static int resolution;
	/// <summary>
	/// Holds the value as chosen, before SetFar applies its lower bound of 15 to the camera.
	/// </summary>
	public static float far;
	public static int vSync;
	public static int frameRate;
	/// <summary>
	/// 0 turns shadows off, 1 gives hard shadows and any other value gives soft shadows on the
	/// directional light.
	/// </summary>
	public static int shadowType;

	//Environment
	public static float density;

	//Controls
	public static float sensitivity;
	/// <summary>
	/// SetDistance applies this as the radius of the camera controller.
	/// </summary>
	public static float distance;

	//Sound
	public static float musicVolume;
	public static float soundVolume;

	//Components
	private Canvas settingsUI;
	private Canvas inventoryUI;
    /// <summary>
    /// Found only when mainMenu is false, and FixedUpdate reads it only in that case.
    /// </summary>
    private PointerDown openSettings;
    private PointerDown closeSettings;
    private Camera mainCamera;

    //Main menu
    private Canvas mainMenuUI;
    /// <summary>
    /// Decides which canvas Start looks up and which canvas CloseSettings turns back on.
    /// </summary>
    public bool mainMenu;

    //Interface
    public Toggle fullScreenToggle;
	public Dropdown resolutionDropdown;
	public Slider densitySlider;
	public Slider farSlider;
	public Slider sensitivitySlider;
	public Slider distanceSlider;
	public Slider musicSlider;
	public Slider soundSlider;
	public Dropdown shadowTypeDropdown;
	public Dropdown vSyncDropdown;
	public Slider frameRateSlider;

	/// <summary>
	/// Reset restores the defaults, applies them and saves them, then plays the cancel sound.
	/// </summary>
	public Button resetButton;
	public Button okButton;

	//Resolution presets
	public static int defaultWidth;
	public static int defaultHeight;

	//General
	public static bool opened = false;
	public static bool defaultValues;
	private UIAudio uiAudio;

	//Camera controller
	private MainCameraTPController cameraController;

	//Music
	private AudioSource musicSrc;

	//  Start is called before the first frame update
	void Start()
	{
		// Every lookup in Start is by object name or tag, so renaming a scene object breaks it
		// here.
		uiAudio = GameObject.Find("UIs").GetComponent<UIAudio>(); 

		//The resolution for 100%
		if(defaultWidth == 0) {
			defaultWidth = Screen.width;
			defaultHeight = Screen.height;
		}
		settingsUI = GameObject.Find("SettingsUI").GetComponent<Canvas>();
		if(mainMenu)
		{
			mainMenuUI = GameObject.Find("MainMenuUI").GetComponent<Canvas>();
			
		}
		else
		{
			inventoryUI = GameObject.Find("InventoryUI").GetComponent<Canvas>();
			openSettings = GameObject.Find("OpenSettings").GetComponent<PointerDown>();
			closeSettings = GameObject.Find("CloseSettings").GetComponent<PointerDown>();
		}
		// The camera is fetched here because SetFar and SetDistance depend on it.
		mainCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        
		cameraController = mainCamera.GetComponent<MainCameraTPController>();
		
		musicSrc = GameObject.Find("Soundtrack").GetComponent<AudioSource>();

		// Apply sets these widget values in code, so these listeners can fire during Apply as well
		// as when the user edits a widget.
		fullScreenToggle.onValueChanged.AddListener(delegate {
			SetFullScreen(fullScreenToggle.isOn);
		});
		resolutionDropdown.onValueChanged.AddListener(delegate {
			SetResolution(resolutionDropdown.value);
		});
		densitySlider.onValueChanged.AddListener(delegate {
			SetDensity(densitySlider.value);
		});
		farSlider.onValueChanged.AddListener(delegate {
			SetFar(farSlider.value);
		});
		sensitivitySlider.onValueChanged.AddListener(delegate {
			SetSensitivity(sensitivitySlider.value);
		});
		distanceSlider.onValueChanged.AddListener(delegate {
			SetDistance(distanceSlider.value);
		});
		musicSlider.onValueChanged.AddListener(delegate {
			SetMusicVolume(musicSlider.value);
		});
		soundSlider.onValueChanged.AddListener(delegate {
			SetSoundVolume(soundSlider.value);
		});
		shadowTypeDropdown.onValueChanged.AddListener(delegate {
			SetShadowType(shadowTypeDropdown.value);
		});
		vSyncDropdown.onValueChanged.AddListener(delegate {
			SetVSyncValue(vSyncDropdown.value);
		});
		frameRateSlider.onValueChanged.AddListener(delegate {
			// The cast drops the fraction of the slider value, so 59.9 becomes 59.
			SetFrameRate((int)frameRateSlider.value);
		});

		resetButton.onClick.AddListener(delegate {
			ResetSettings();
			uiAudio.Cancel();
		});
		okButton.onClick.AddListener(delegate {
			CloseSettings();
			uiAudio.OK();
		});

		// The panel starts hidden. It is shown only by the open flag in FixedUpdate, or by code
		// elsewhere.
		settingsUI.enabled = false;

		// Invoke finds LoadSettings by its name string, so renaming that method stops the load.
		// Until the load runs, the widgets and the engine keep their scene values.
		Invoke("LoadSettings",1.0f);
	}
	
	void FixedUpdate()
	{		
		if(!mainMenu)
		{
			if(openSettings.down) {

				// Clearing the flag makes one press open the panel once, not on every fixed step.
				openSettings.down = false;

				settingsUI.enabled = true;
				inventoryUI.enabled = false;

				opened = true;

				uiAudio.OK();
			}

			if(closeSettings.down) {

				// The flag is cleared here for the same reason, and CloseSettings then applies and
				// saves the settings.
				closeSettings.down = false;

				CloseSettings();

				uiAudio.Cancel();
			}
		}
		
	}

	void SetFullScreen(bool b) {
		SettingsController.fullScreen = b;
		Screen.fullScreen = b;
	}

	void SetResolution(int i) {
		int width = defaultWidth;
		int height = defaultHeight;
		SettingsController.resolution = i;

		// The code multiplies before it divides, in integers. At 1920x1080, case 1 gives 1920*9/10
		// = 1728 and 1080*9/10 = 972. An index outside 0 to 6 is stored but leaves the screen
		// unchanged.
		switch(i) {
			case 0:
				Screen.SetResolution(width, height, SettingsController.fullScreen); //100%
				break;
			case 1:
				Screen.SetResolution(width * 9/10, height * 9/10, SettingsController.fullScreen); //90%
				break;
			case 2:
				Screen.SetResolution(width * 8/10, height * 8/10, SettingsController.fullScreen); //80%
				break;
			case 3:
				Screen.SetResolution(width * 7/10, height * 7/10, SettingsController.fullScreen); //70%
				break;
			case 4:
				Screen.SetResolution(width * 6/10, height * 6/10, SettingsController.fullScreen); //60%
				break;
			case 5:
				Screen.SetResolution(width * 5/10, height * 5/10, SettingsController.fullScreen); //50%
				break;
			case 6:
				Screen.SetResolution(width * 4/10, height * 4/10, SettingsController.fullScreen); //40%
				break;
		}
	}
	
    void SetVSyncValue(int i) {
    	SettingsController.vSync = i;
      	// A count of 0 turns vertical sync off, which lets Application.targetFrameRate take
      	// effect.
      	QualitySettings.vSyncCount = i;
	}
	
	void SetFrameRate(int i) {
		SettingsController.frameRate = i;
		Application.targetFrameRate = i;
	}

	void SetDensity(float f) {
		SettingsController.density = f;
		Terrain.activeTerrain.detailObjectDensity = density;
	}

	void SetFar(float f) {
		SettingsController.far = f;
		// The stored and saved value can stay below 15, but the camera never gets less than 15.
		// For example, a choice of 10 is saved as 10 while the camera uses 15.
		if(f < 15.0f) f = 15.0f;
		mainCamera.farClipPlane = f;
	}

	void SetSensitivity(float f) {
		SettingsController.sensitivity = f;
	}

	void SetDistance(float f) {
		SettingsController.distance = f;
		// The step is skipped when the main camera has no MainCameraTPController.
		if(cameraController != null) cameraController.radius = f;
	}

	void SetShadowType(int i) {
		SettingsController.shadowType = i;

		// The light is found by name on every call, so the scene needs an object with exactly that
		// name.
		Light light = GameObject.Find("Directional Light").GetComponent<Light>();
		
		switch(i) {
			case 0:
				light.shadows = LightShadows.None;
				break;
			case 1:
				light.shadows = LightShadows.Hard;
				break;
			default:
				light.shadows = LightShadows.Soft;
				break;
		}
	}

	void SetMusicVolume(float f) {
		SettingsController.musicVolume = f;

		// The source is looked up again if the cached reference is null, for example when the
		// object has been destroyed.
		if(musicSrc == null) musicSrc = GameObject.Find("Soundtrack").GetComponent<AudioSource>();
		
		musicSrc.volume = f;
	}

	void SetSoundVolume(float f) {
		SettingsController.soundVolume = f;
	}

	/// <summary>
	/// These values match the fallbacks in LoadSettings, so change both together.
	/// </summary>
	void SetDefaultValues () {
		SettingsController.fullScreen = true;
		SettingsController.resolution = 1; //90%
		SettingsController.density = 0.25f;
		SettingsController.far = 250;
		SettingsController.sensitivity = 1.0f;
		SettingsController.distance = 6;
		SettingsController.musicVolume = 0.5f;
		SettingsController.soundVolume = 0.75f;
		SettingsController.shadowType = 1;
		SettingsController.vSync = 0;
		SettingsController.frameRate = 30;
    }

	void ResetSettings() {
		SetDefaultValues();
		// Apply runs before SaveSettings, so the saved values are exactly the ones now in effect.
		Apply();
		SaveSettings();
	}

	void CloseSettings() {
		SettingsController.opened = false;

		settingsUI.enabled = false;

		if(mainMenu) mainMenuUI.enabled = true;
		else inventoryUI.enabled = true;

		Apply();
		SaveSettings();
	}

	public void Apply() {
		// The full-screen flag is applied before the resolution because SetResolution reads
		// SettingsController.fullScreen.
		fullScreenToggle.isOn = SettingsController.fullScreen;
		SetFullScreen(SettingsController.fullScreen);
		resolutionDropdown.value = SettingsController.resolution;
		SetResolution(SettingsController.resolution);
		densitySlider.value = SettingsController.density;
		SetDensity(SettingsController.density);
		vSyncDropdown.value = SettingsController.vSync;
		SetVSyncValue(SettingsController.vSync);
		frameRateSlider.value = SettingsController.frameRate;
		SetFrameRate(SettingsController.frameRate);
		farSlider.value = SettingsController.far;
		SetFar(SettingsController.far);
		sensitivitySlider.value = SettingsController.sensitivity;
		SetSensitivity(SettingsController.sensitivity);
		distanceSlider.value = SettingsController.distance;
		SetDistance(SettingsController.distance);
		musicSlider.value = SettingsController.musicVolume;
		SetMusicVolume(SettingsController.musicVolume);
		soundSlider.value = SettingsController.soundVolume;
		SetSoundVolume(SettingsController.soundVolume);
		shadowTypeDropdown.value = SettingsController.shadowType;
		SetShadowType(SettingsController.shadowType);
	}

	public void SaveSettings() {
		//Bool to save to preferences
		int fullScreenTemp;
		// PlayerPrefs has no bool type, so full screen is stored as 1 or 0.
		if(SettingsController.fullScreen) {
			fullScreenTemp = 1;
		}
		else {
			fullScreenTemp = 0;
		}

		PlayerPrefs.SetInt("fullScreen", fullScreenTemp);
		PlayerPrefs.SetInt("resolution", SettingsController.resolution);
		PlayerPrefs.SetFloat("density", SettingsController.density);
        PlayerPrefs.SetFloat("far", SettingsController.far);
        PlayerPrefs.SetFloat("sensitivity", SettingsController.sensitivity);
        PlayerPrefs.SetFloat("distance", SettingsController.distance);
        PlayerPrefs.SetFloat("musicVolume", SettingsController.musicVolume);
        PlayerPrefs.SetFloat("soundVolume", SettingsController.soundVolume);
        PlayerPrefs.SetInt("shadowType", SettingsController.shadowType);
		PlayerPrefs.SetInt("vSync", SettingsController.vSync);
        PlayerPrefs.SetInt("frameRate", SettingsController.frameRate);
		PlayerPrefs.Save();
       	
      	Debug.Log("saved playerPrefs resolution="+PlayerPrefs.GetInt("resolution"));
	}

	public void LoadSettings() {
		
		//Integer to check if full screen
		int intCheck = PlayerPrefs.GetInt("fullScreen",1);
		if(intCheck == 1) {
			SettingsController.fullScreen = true;
		}
		else {
			SettingsController.fullScreen = false;
		}

		SettingsController.resolution = PlayerPrefs.GetInt("resolution", 1);
		SettingsController.density = PlayerPrefs.GetFloat("density", 0.25f);
        SettingsController.far = PlayerPrefs.GetFloat("far", 250f);
        SettingsController.sensitivity = PlayerPrefs.GetFloat("sensitivity", 1f);
        SettingsController.distance = PlayerPrefs.GetFloat("distance", 6f);
        SettingsController.musicVolume = PlayerPrefs.GetFloat("musicVolume", 0.5f);
        SettingsController.soundVolume = PlayerPrefs.GetFloat("soundVolume", 0.75f);
        SettingsController.shadowType = PlayerPrefs.GetInt("shadowType", 1);
		SettingsController.vSync = PlayerPrefs.GetInt("vSync", 0);
        SettingsController.frameRate = PlayerPrefs.GetInt("frameRate", 30);

        // Apply pushes the loaded values into the widgets and the engine, but nothing is saved
        // until the panel is closed or reset.
        Apply();
	}


}
