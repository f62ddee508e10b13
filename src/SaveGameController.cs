/*
 * Builds the in-game save screen, writes the current game state to timestamped binary files under
 * the persistent data path, and reads a chosen file back to start a load. FixedUpdate polls
 * PointerDown flags for opening, closing, saving and quitting. SetContent rebuilds one panel per
 * save file in newest-first order. Each click on a panel starts the SaveGame coroutine with that
 * panel's slot index, and SaveGame refreshes the list when it finishes. The static LoadGame and
 * SaveGameByCurrrentIndex share currentIndex, so a save after sleeping replaces the file that was
 * loaded. SaveDataBinder limits which types a save file may contain.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine.UI;
using System;
using UnityEngine.SceneManagement;
using Fungus;

public class SaveGameController : MonoBehaviour
{

    public static bool opened;
    /// <summary>
    /// Index into the reversed file list used by SaveGameByCurrrentIndex; SaveGame resets it to 0
    /// after every save, as the written file is then the newest.
    /// </summary>
    public static int currentIndex;

    public Transform content;
    public GameObject saveNewPanel;
    public GameObject saveDataPanel;

    public Text saveText;

    public Transform inventory;
    public Transform insideButtons;
    public Transform outsideButtons;

    public Transform chest_0;
    public Transform chest_1;

    Canvas saveGameUI;
    Canvas inventoryUI;
    Canvas mainMenuUI;

    PointerDown openSave;
    PointerDown closeSave;
    List<PointerDown> saveButtons;

    GameObject player;

    SettingsController settingsController;

    bool saving;
    string[] files;

    GameManager gameManager;
    UIAudio uiAudio;

    PointerDown quitButton;
    Flowchart flowchart;

    Skyboxes skyboxes;
    HouseSpawner houseSpawner;
    DockSpawner dockSpawner;
    PlayerBoat playerBoat;
    BoatHouseSpawner boatHouseSpawner;
    GoblinCampSpawner goblinCampSpawner;

    BirdFriend bird;

    /// <summary>
    /// When true, SaveGame reads the right-hand items from outsideButtons, uses currentIndex rather
    /// than the slot index, and skips the list refresh. SaveGameByCurrrentIndex sets it, and
    /// opening the save screen clears it.
    /// </summary>
    bool slept = false;

    // Start is called before the first frame update
    void Start()
    {

        // Every object below is looked up by its scene name or tag, so each one must exist in the
        // scene or Start throws and the controller is left half set up.
        saveGameUI = GameObject.Find("SaveGameUI").GetComponent<Canvas>();
        inventoryUI = GameObject.Find("InventoryUI").GetComponent<Canvas>();

        openSave = GameObject.Find("OpenSave").GetComponent<PointerDown>();
        closeSave = GameObject.Find("CloseSave").GetComponent<PointerDown>();

        player = GameObject.FindGameObjectWithTag("Player");
        settingsController = GameObject.Find("UIs").GetComponent<SettingsController>();

        saveButtons = new List<PointerDown>();

        saveGameUI.enabled = false;

        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        uiAudio = GameObject.Find("UIs").GetComponent<UIAudio>();

        quitButton = (saveGameUI.transform.Find("QuitButton")).GetComponent<PointerDown>();
        flowchart = (saveGameUI.transform.Find("Flowchart")).GetComponent<Flowchart>();

        skyboxes = GameObject.Find("Skyboxes").GetComponent<Skyboxes>();
        houseSpawner = GameObject.Find("HouseSpawner").GetComponent<HouseSpawner>();
        dockSpawner = GameObject.Find("DockSpawner").GetComponent<DockSpawner>();
        playerBoat = GameObject.Find("PlayerBoat").GetComponent<PlayerBoat>();
        boatHouseSpawner = GameObject.Find("BoatHouseSpawner").GetComponent<BoatHouseSpawner>();
        goblinCampSpawner = GameObject.Find("GoblinCampSpawner").GetComponent<GoblinCampSpawner>();

        opened = false;
    }

    void FixedUpdate()
    {

        // Each PointerDown flag is cleared as soon as it is handled, so one press acts once even
        // though FixedUpdate may run several times per frame.
        if (openSave.down)
        {
            openSave.down = false;
            opened = true;
            slept = false;
            inventoryUI.enabled = false;
            saveGameUI.enabled = true;
            // The list is rebuilt on each opening, so files written or deleted since the last
            // opening show up.
            SetContent();
            uiAudio.OK();
        }

        if (closeSave.down)
        {
            closeSave.down = false;
            opened = false;
            saveGameUI.enabled = false;
            inventoryUI.enabled = true;

            uiAudio.Cancel();
        }

        if (saveButtons.Count > 0)
        {
            for (int i = 0; i < saveButtons.Count; i++)
            {

                // The saving flag lets only one save start until SavingOff runs 1.5 seconds later.
                // Once it is set in this loop, any other pressed button is skipped and keeps its
                // up flag.
                if (saveButtons[i].up && !saving)
                {

                    saveButtons[i].up = false;
                    saveButtons[i].GetComponent<Image>().color = new Color32(255, 255, 255, 100);

                    uiAudio.OK();

                    saving = true;

                    saveText.text = "Saving...";
                    Invoke("SavingOff", 1.5f);

                    // Slot 0 is the "save new" panel, and slot i from 1 upward stands for files[i
                    // - 1].
                    StartCoroutine("SaveGame", i);

                }
            }
        }

        if (quitButton.down)
        {
            quitButton.down = false;
            flowchart.ExecuteBlock("New Block");
        }
    }

    public void BackToMainMenu()
    {
        StartCoroutine("MainMenu");
    }

    IEnumerator MainMenu()
    {
        ScreenFade.Out(0.5f, 0);
        yield return new WaitForSeconds(2f);
        SceneManager.LoadScene(0);
    }

    public void QuitGame()
    {
        StartCoroutine("Quit");
    }

    IEnumerator Quit()
    {
        ScreenFade.Out(0.5f, 0);
        yield return new WaitForSeconds(2f);
        Application.Quit();
    }




    /// <summary>
    /// Rebuilds the save list in content and saveButtons so that saveButtons[0] is the new-save
    /// panel and saveButtons[k] belongs to files[k - 1], the k-th newest file. The files array is
    /// kept for SaveGame, which deletes entries from it by index.
    /// </summary>
    void SetContent()
    {

        // 다 삭제
        for (int i = 1; i < content.childCount; i++)
        {
            // Starting at 1 keeps the first child, which the code below reuses as saveNewPanel's
            // button.
            Destroy(content.GetChild(i).gameObject);
        }

        saveButtons.Clear();
        saveButtons.Add(saveNewPanel.GetComponent<PointerDown>());

        // 세이브 패널 생성
        files = Directory.GetFiles(Application.persistentDataPath, "*.dat");

        if (files.Length != 0)
        {

            Debug.Log(files[0]);
            // File names are yyyyMMddHHmmss timestamps, so reversing the sorted list puts the
            // newest save first.
            Array.Sort(files);
            Array.Reverse(files);

            for (int i = 0; i < files.Length; i++)
            {

                // Each file is read through SaveDataBinder, so a file that holds any type the
                // binder rejects throws a SerializationException here.
                BinaryFormatter bf = new BinaryFormatter();
                bf.Binder = new SaveDataBinder();
                PlayerData data;
                using (FileStream file = File.Open(files[i], FileMode.Open))
                {
                    data = (PlayerData)bf.Deserialize(file);
                }

                GameObject panel = Instantiate(saveDataPanel, content);

                panel.transform.GetComponent<CanvasGroup>().alpha = 1;
                panel.transform.GetComponent<CanvasGroup>().blocksRaycasts = true;

                Text number = panel.transform.Find("Number").GetComponent<Text>();
                number.text = "No." + (i + 1).ToString();

                Text level = panel.transform.Find("Level").GetComponent<Text>();
                level.text = "Level " + data.level;

                Text golds = panel.transform.Find("Golds").GetComponent<Text>();
                golds.text = data.golds + " Golds";

                // date is the yyyyMMddHHmmss string written by SaveGame, e.g. "20240105093007" is
                // shown as 2024/01/05 09:30:07.
                string year = data.date.Substring(0, 4);
                string month = data.date.Substring(4, 2);
                string day = data.date.Substring(6, 2);
                string hour = data.date.Substring(8, 2);
                string minute = data.date.Substring(10, 2);
                string second = data.date.Substring(12, 2);

                Text date = panel.transform.Find("Date").GetComponent<Text>();
                date.text = year + "/" + month + "/" + day + " " + hour + ":" + minute + ":" + second;

                float time = data.playTime;
                time = Mathf.Floor(time);

                string hourText;
                string minuteText;
                string secondText;

                // Splits whole seconds into hours, minutes and seconds. For 3725: hours
                // floor(3725/3600) = 1, the remainder 125 is at least 60, so minutes floor(125/60)
                // = 2 and seconds 125 % 60 = 5, shown as "01:02:05".
                if (time < 60)
                {
                    hourText = "00";
                    minuteText = "00";
                    secondText = time.ToString();
                }
                else if (time < 60 * 60)
                {
                    hourText = "00";
                    minuteText = Mathf.Floor(time / 60).ToString();
                    secondText = (time % 60).ToString();
                }
                else
                {
                    hourText = Mathf.Floor(time / 60 / 60).ToString();

                    if (time % (60 * 60) >= 60)
                    {
                        minuteText = Mathf.Floor(time % (60 * 60) / 60).ToString();
                        secondText = (time % (60 * 60) % 60).ToString();
                    }
                    else
                    {
                        minuteText = "00";
                        secondText = (time % (60 * 60)).ToString();

                    }
                }

                // Values are padded to two digits only, so 100 hours or more are shown with three
                // or more digits.
                if (hourText.Length == 1)
                {
                    hourText = "0" + hourText;
                }
                if (minuteText.Length == 1)
                {
                    minuteText = "0" + minuteText;
                }
                if (secondText.Length == 1)
                {
                    secondText = "0" + secondText;
                }

                Text playTime = panel.transform.Find("Time").GetComponent<Text>();
                playTime.text = hourText + ":" + minuteText + ":" + secondText;

                saveButtons.Add(panel.GetComponent<PointerDown>());

            }
        }

        Debug.Log("childCount=" + content.childCount);
        Debug.Log("butttonCount=" + saveButtons.Count);

    }

    /// <summary>
    /// Collects all state first, waits half a second, then writes the file. The state is read
    /// before the wait, so the file holds the game as it was when the button was pressed.
    /// </summary>
    IEnumerator SaveGame(int i)
    {

        PlayerData data = new PlayerData();

        string now = System.DateTime.Now.ToString("yyyyMMddHHmmss");
        data.date = now;
        data.playTime = gameManager.playTime;

        data.gameTime = skyboxes.hour;

        // The dictionary is copied by reference after SaveDictionary has refreshed it, so it must
        // be called first.
        gameManager.SaveDictionary();
        data.dictionary = gameManager.dictionary;

        data.sceneIndex = SceneManager.GetActiveScene().buildIndex;
        data.sceneName = SceneManager.GetActiveScene().name;

        data.x = player.transform.position.x;
        data.y = player.transform.position.y;
        data.z = player.transform.position.z;

        data.level = PlayerHealth.level;
        data.hp = PlayerHealth.hp;
        data.mp = PlayerHealth.mp;
        data.exp = PlayerHealth.exp;

        data.golds = InventoryController.golds;

        // The array lengths passed here match the sizes PlayerData gives each array, 16 or 6.
        SetItemsFromUI(data.leftItems, data.leftNumbers, inventory, 16);

        if (!slept)
        {
            SetItemsFromUI(data.rightItems, data.rightNumbers, insideButtons, 6);
        }
        else
        {
            SetItemsFromUI(data.rightItems, data.rightNumbers, outsideButtons, 6);
        }

        SetItemsFromUI(data.chestItems_0, data.chestNumbers_0, chest_0, 16);
        SetItemsFromUI(data.chestItems_1, data.chestNumbers_1, chest_1, 16);

        // The entries carry no key, so only their order tells which spawner produced each JSON
        // string.
        data.list.Add(houseSpawner.SaveToJson());
        data.list.Add(dockSpawner.SaveToJson());
        data.list.Add(playerBoat.SaveToJson());
        data.list.Add(boatHouseSpawner.SaveToJson());
        data.list.Add(goblinCampSpawner.SaveToJson());

        yield return new WaitForSeconds(0.5f);

        BinaryFormatter bf = new BinaryFormatter();
        FileStream file;

        if (!slept)
        {

            // Slot 0 creates a new file. Any other slot deletes its file and writes a new one
            // under the current timestamp, so an overwritten save moves to the top of the list.
            if (i == 0)
            {
                file = File.Create(Application.persistentDataPath + "/" + now + ".dat");
            }
            else
            {
                File.Delete(files[i - 1]);
                file = File.Create(Application.persistentDataPath + "/" + now + ".dat");
            }

            bf.Serialize(file, data);
            file.Close();
            // The file just written is now the newest, so index 0 points at it for a later save
            // after sleeping.
            currentIndex = 0;

            yield return new WaitForSeconds(0.5f);

            SetContent();

        }
        else
        {
            // Here currentIndex chooses the file to replace, and an index of -1 writes a new file
            // without deleting one. SaveGameByCurrrentIndex re-sorts files just before, so the
            // index matches the order LoadGame used.
            if (i == -1)
            {
                file = File.Create(Application.persistentDataPath + "/" + now + ".dat");
            }
            else
            {

                File.Delete(files[currentIndex]);
                Debug.Log("deleted " + files[currentIndex]);
                Debug.Log("currentIndex=" + currentIndex);
                file = File.Create(Application.persistentDataPath + "/" + now + ".dat");

            }

            bf.Serialize(file, data);
            file.Close();

            yield return new WaitForSeconds(0.5f);
            currentIndex = 0;
            slept = false;
        }
    }

    /// <summary>
    /// Reads the first length child slots of parent. A slot that has a child holds an item whose
    /// GameObject name and ItemData number are stored, and an empty slot stores an empty string and
    /// 0. parent must have at least length children.
    /// </summary>
    void SetItemsFromUI(string[] names, int[] numbers, Transform parent, int length)
    {

        for (int i = 0; i < length; i++)
        {

            if (parent.GetChild(i).childCount > 0)
            {

                GameObject item = parent.GetChild(i).GetChild(0).gameObject;

                names[i] = item.name;
                numbers[i] = item.GetComponent<ItemData>().number;

            }
            else
            {
                names[i] = String.Empty;
                numbers[i] = 0;
            }
        }
    }

    void SavingOff()
    {
        saving = false;
        saveText.text = "Save Game";
    }

    /// <summary>
    /// Reloads and sorts the file list itself, because files may not have been filled or may be out
    /// of date if the save screen was not opened.
    /// </summary>
    public void SaveGameByCurrrentIndex()
    {
        files = Directory.GetFiles(Application.persistentDataPath, "*.dat");
        if (files.Length > 0)
        {
            Array.Sort(files);
            Array.Reverse(files);
        }
        slept = true;
        StartCoroutine("SaveGame", currentIndex);
    }

    /// <summary>
    /// Reads the save at index of the list SetContent shows and loads its scene; GameManager.Start
    /// restores the rest from GameManager.data.
    /// </summary>
    public static void LoadGame(int index)
    {
        // Sorting and reversing the same way as SetContent makes index k here the k-th newest
        // save, which SetContent shows as panel No.k+1.
        string[] saves = Directory.GetFiles(Application.persistentDataPath, "*.dat");
        Array.Sort(saves);
        Array.Reverse(saves);

        BinaryFormatter bf = new BinaryFormatter();
        bf.Binder = new SaveDataBinder();
        using (FileStream file = File.Open(saves[index], FileMode.Open))
        {
            GameManager.data = (PlayerData)bf.Deserialize(file);
        }

        GameManager.loadGame = true;
        // Remembering the index lets SaveGameByCurrrentIndex later replace this same file.
        currentIndex = index;
        SceneManager.LoadScene(GameManager.data.sceneName);
    }
}

class SaveDataBinder : SerializationBinder
{
    static readonly string[] allowedPrefixes =
    {
        "System.Collections.Generic.Dictionary`2",
        "System.Collections.Generic.List`1",
        "System.Collections.Generic.KeyValuePair`2"
    };

    /// <summary>
    /// Returning null lets the formatter resolve the type itself, so only PlayerData, generic
    /// Dictionary, List and KeyValuePair types, and generic equality comparers are let through. Any
    /// other type name throws, and the file cannot be read.
    /// </summary>
    public override Type BindToType(string assemblyName, string typeName)
    {
        if (typeName == typeof(PlayerData).FullName)
        {
            return null;
        }

        foreach (string prefix in allowedPrefixes)
        {
            if (typeName.StartsWith(prefix, StringComparison.Ordinal))
            {
                return null;
            }
        }

        if (typeName.StartsWith("System.Collections.Generic.", StringComparison.Ordinal) && typeName.Contains("EqualityComparer`1"))
        {
            return null;
        }

        throw new SerializationException("Unexpected type in save file: " + typeName);
    }
}

/// <summary>
/// The array sizes must match the lengths SaveGame passes to SetItemsFromUI, 16 for the inventory
/// and both chests and 6 for the right-hand buttons.
/// </summary>
[System.Serializable]
public class PlayerData
{
    public string date;
    public float playTime;
    public float gameTime;
    public string playerName;
    public int sceneIndex;
    public string sceneName;

    public float x;
    public float y;
    public float z;

    public int level;

    public float hp;
    public float mp;
    public float exp;

    public int golds;

    public Dictionary<string, float> dictionary = new Dictionary<string, float>();
    public List<string> list = new List<string>();

    public string[] leftItems = new string[16];
    public int[] leftNumbers = new int[16];
    public string[] rightItems = new string[6];
    public int[] rightNumbers = new int[6];

    public string[] chestItems_0 = new string[16];
    public int[] chestNumbers_0 = new int[16];
    public string[] chestItems_1 = new string[16];
    public int[] chestNumbers_1 = new int[16];

}
