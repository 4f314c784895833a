/*
 * Keeps the game's persistent state on one component and moves it to and from a JSON snapshot.
 * CreateSaveGameObject copies the fields into a SaveGame. SaveGame stores that snapshot in
 * PlayerPrefs under "MySettings", and WriteDownDefaultSettings writes it to a text file under
 * Assets/Resources. LoadGame and ResetGame parse JSON back, and CreateLoadGameObject copies it
 * onto the fields. Awake loads state, or wipes it and writes the defaults file; pausing saves,
 * resuming reloads, and quitting saves. Start then prices rooms from RoomList, which must be
 * non-null by then.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using System.IO;

public class StatQuo : MonoBehaviour
{
    private string defaultsetting_filename = "defaultSettings";
    private string resource_folder = "Assets/Resources/";

    public int StoryPoint;
    public bool SetRefresh;
    public bool GenerateDefaultSettings;
    public bool DoResetAll;

    public string Ship;
    public string Location;
    public int Batteries;
    public bool Travelling;
    public bool OnPlanet;
    public List<Character> CharacterList = new List<Character> { };

    public List<Item> Inventory = new List<Item> { };
    public List<DroidCarringData> DroidItemCarrying = new List<DroidCarringData> { };

    private int RoomBasePrice = 500;
    private float RoomIncreasePrice = 0.5f;
    public int RoomCurPrice = 500;

    public RoomVariables[] RoomList;
    public Mission CurMission;
    public CraneStatData CraneStory;

    /// <summary>
    /// Lists, the array and object fields are assigned by reference, so the snapshot shares them
    /// with this component until it is serialized.
    /// </summary>
    SaveGame CreateSaveGameObject()
    {
        SaveGame save = new SaveGame
        {
            StoryPoint = StoryPoint,
            Ship = Ship,
            Location = Location,
            Batteries = Batteries,
            Travelling = Travelling,
            OnPlanet = OnPlanet,

            RoomBasePrice = RoomBasePrice,
            RoomIncreasePrice = RoomIncreasePrice,
            RoomCurPrice = RoomCurPrice, 

            RoomList = RoomList,
            CharacterList = CharacterList,
            Inventory = Inventory,
            CurMission = CurMission,
            DroidItemCarrying = DroidItemCarrying,

            CraneStory = CraneStory
        };

        return save;
    }

    public void SaveGame()
    {
        string json_save_game = JsonUtility.ToJson(CreateSaveGameObject());

        PlayerPrefs.SetString("MySettings", json_save_game);
        PlayerPrefs.Save();
        Debug.Log("Saving as JSON: " + json_save_game);

    }

    public void WriteDownDefaultSettings()
    {
        string json_save_game = JsonUtility.ToJson(CreateSaveGameObject());

        // The path is relative to the process working directory. ResetGame later finds this file
        // by name alone, without the ".txt" extension, through Resources.Load.
        StreamWriter writer = new StreamWriter(resource_folder + defaultsetting_filename + ".txt", false);
        writer.WriteLine(json_save_game);
        writer.Close();
    }

    public void ResetGame()
    {
        string data_save_game = Resources.Load<TextAsset>(defaultsetting_filename).text;
        SaveGame saveGame = JsonUtility.FromJson<SaveGame>(data_save_game);

        CreateLoadGameObject(saveGame);
        // Raised after defaults are applied; nothing in this class reads or clears it.
        SetRefresh = true;
    }

    public void LoadGame()
    {
        string data = PlayerPrefs.GetString("MySettings");

        SaveGame saveGame = JsonUtility.FromJson<SaveGame>(data);

        // Fields are overwritten only when parsing yields an object; otherwise they keep their
        // current values.
        if (saveGame != null && !saveGame.Equals("")) CreateLoadGameObject(saveGame);
    }

    void CreateLoadGameObject(SaveGame loadedData)
    {
        StoryPoint = loadedData.StoryPoint;
        Ship = loadedData.Ship;
        Location = loadedData.Location;
        
        Batteries = loadedData.Batteries;
        Travelling = loadedData.Travelling;
        OnPlanet = loadedData.OnPlanet;

        RoomBasePrice = loadedData.RoomBasePrice;
        RoomIncreasePrice = loadedData.RoomIncreasePrice;
        RoomCurPrice = loadedData.RoomCurPrice;

        RoomList = loadedData.RoomList;
        CharacterList = loadedData.CharacterList;
        Inventory = loadedData.Inventory;
        CurMission = loadedData.CurMission;
        DroidItemCarrying = loadedData.DroidItemCarrying;
        CraneStory = loadedData.CraneStory;
    }


    /// <summary>
    /// Resuming reloads the last saved snapshot, replacing whatever in-memory state existed.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            SaveGame();
        }
        else
        {
            LoadGame();
        }
    }

    void OnApplicationQuit()
    {
        SaveGame();
    }

    void Awake() // first function that is gonna be called
    {
        // Runs before Start, so a reset writes the current inspector values out as the new
        // defaults before any price is computed.
        if (DoResetAll)
        {
            PlayerPrefs.DeleteAll();
            WriteDownDefaultSettings();

        }
        else
        {
            LoadGame();
        }
    }

    void Start()
    {
        Application.targetFrameRate = 30;

        CalculateRoomPrice();
    }

    void Update()
    {

    }

    /// <summary>
    /// Counts rooms whose RoomCode contains "Lckd", then adds a fraction of the base price for each
    /// open room beyond two. For example, 6 rooms with 2 locked gives 4 - 2 = 2, and 500 * (2 *
    /// 0.5) = 500, so the price is 1000. With one open room the step is -250, so the price drops to
    /// 250.
    /// </summary>
    public void CalculateRoomPrice()
    {
        int j = 0;
        for (int k = 0, i = RoomList.Length; k < i; k++)
        {
            if (RoomList[k].RoomCode.Contains("Lckd"))
            {
                j++;
            }
        }

        float doorFromTwo = RoomList.Length - j - 2;

        // The cast truncates toward zero, so fractional price steps are dropped.
        int curPrice = (int)(RoomBasePrice * (doorFromTwo * RoomIncreasePrice));
        RoomCurPrice = RoomBasePrice + curPrice;
    }

    public void InventoryAddItem(ItemVariables itemVariables, int amount)
    {
        // Stacks are matched by ItemCode. A match only has its Amount raised; otherwise a new Item
        // is built from the item's data with the given amount.
        Item getItem = Inventory.Find(inventory => inventory.ItemCode == itemVariables.item.ItemCode);

        if (getItem == null)
        {
            Item item = new Item(itemVariables.item.ItemCode, itemVariables.item.ItemName, itemVariables.item.ItemStory, itemVariables.item.Value, amount);
            Inventory.Add(item);
        }
        else
        {
            getItem.Amount += amount;
        }
    }
}
