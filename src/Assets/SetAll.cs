/*
 * Builds the ship scene from the game state held by a StatQuo component and keeps it in step each
 * frame. It loads the ship set, the background, each room, the cargo items and, in play mode only,
 * the characters from Resources, and places each under a fixed child path with its local transform
 * reset. Start builds everything in a fixed order, and Update then polls StatQuo. On each poll it
 * swaps the background when the location changes and switches the moving animations, exhaust and
 * exterior meshes. It also rebuilds rooms and characters when a refresh is requested and fires the
 * droid animator triggers from the mission times.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// ExecuteAlways runs Start and Update in the editor as well, which is why every character step is
/// guarded by Application.IsPlaying.
/// </summary>
[ExecuteAlways]
public class SetAll : MonoBehaviour
{
    public GameObject WalkPathZoneSetting;

    [Header("Connect these to the scene elements")]
    public GameObject StatQuo;
    /// <summary>
    /// Cached in Start; every other method reads game state through it, so Start must run before
    /// any of them.
    /// </summary>
    StatQuo statQuo;

    public GameObject Story;
    Story story;

    public List<Character> CharacterList = new List<Character>();
    /// <summary>
    /// Container found under WalkPathZoneSetting in play mode only; LoadAndPlaceCharacters empties
    /// and refills it.
    /// </summary>
    private GameObject Characters;
    public List<GameObject> CharacterObjects = new List<GameObject>();








    
    /// <summary>
    /// Copy of statQuo.RoomList; entry i is placed in the slot Room_Location_i under the ship.
    /// </summary>
    public RoomVariables[] Rooms;

    /// <summary>
    /// Set by LoadAndPlaceRoom when it loads the slot whose code is Rm050_Carg; UpdateCargo reads
    /// its item slots.
    /// </summary>
    private GameObject CargoRoom;
    private GameObject Room;

    private GameObject BG;
    private Animator animatorBG;

    /// <summary>
    /// The ship set instance; its name, which ends in "(Clone)", is part of every room slot path.
    /// </summary>
    private GameObject ST;
    private Animator animatorST;

    private Character character;

    private GameObject ObjectToLoad;

    private GameObject Exhaust;

    private GameObject ShipExtPlanet;
    private GameObject ShipExtSpace;


    //Droids
    private GameObject DroidsScavengeAnim;
    private Animator DroidsScavengeAnimator;

    /// <summary>
    /// Latches so that each droid trigger fires once per planet stay; Update resets both when the
    /// ship is not on a planet.
    /// </summary>
    private bool DroidsAreOut;
    private bool DroidsAreIn;

    
    private bool OpenScene = true;

    // Start is called before the first frame update
    void Start()
    {
        statQuo = StatQuo.GetComponent<StatQuo>();
       
      
        story = Story.GetComponent<Story>();





        
              // In edit mode only the set, the background, the rooms and the cargo are built.
              if (Application.IsPlaying(gameObject))
        {
            Characters = WalkPathZoneSetting.transform.Find("Characters").gameObject;
            CharacterObjects.Clear();
            LoadAndPlaceCharacters();
         
        }
        GameObject a;
        // The order matters. Rooms are looked up under the ship set's name, so PlaceST must run
        // before the rooms load. CargoRoom is set while the rooms load, so they must come before
        // UpdateCargo. The price must be calculated before ReplaceRoomsCost writes it into the
        // labels.
        PlaceBG();
        PlaceST();
        LoadAndPlaceAllRooms();
        UpdateCargo();
        statQuo.CalculateRoomPrice();
        ReplaceRoomsCost();
        UpdatingRooms();

        // The animators sit on children named after the current ship and location.
        a = ST.transform.Find(statQuo.Ship).gameObject;
        animatorST  = a.GetComponent<Animator>();
        a = BG.transform.Find(statQuo.Location).gameObject;
        animatorBG = a.GetComponent<Animator>();

    }

    /// <summary>
    /// Calls the static Update_Room on CharacterWalkMechanism, then has every object tagged
    /// Character update its room, so it runs after rooms or characters have been rebuilt.
    /// </summary>
    void UpdatingRooms()
    {
        CharacterWalkMechanism.Update_Room();
        GameObject[] Chars = GameObject.FindGameObjectsWithTag("Character");
        foreach (GameObject child in Chars)
        {
            
            
            child.GetComponent<CharacterWalkMechanism>().UpdateCharacterRoom();
        }
    }

    void Update()
    {
        // This block is skipped while a story event is active, unless SequenceMain is active. The
        // droid logic below runs either way.
        if (story.EventIsActive == false || story.SequenceMain.active == true)
        {
            if (statQuo.Travelling == false)
            {
                // Instances get "(Clone)" appended to the prefab name, so location "X" is compared
                // with "X(Clone)". A mismatch means the location has changed, and the background
                // is rebuilt.
                if(BG.name != (statQuo.Location + "(Clone)"))
                {
                    PlaceBG();
                }

                if (animatorBG != null)
                {
                    animatorST.SetBool("IsMoving", false);
                    animatorBG.SetBool("IsMoving", false);
                }

            }
            else
            {
                if (animatorBG != null)
                {
                    animatorST.SetBool("IsMoving", true);
                    animatorBG.SetBool("IsMoving", true);
                }
            }

            if (statQuo.Travelling == false)
            {
                Exhaust.active = false;
            }
            else
            {
                Exhaust.active = true;
            }

            if(statQuo.OnPlanet == true)
            {
                ShipExtPlanet.active = true;
                ShipExtSpace.active = false;
            }
            else
            {
                ShipExtPlanet.active = false;
                ShipExtSpace.active = true;
            }

            // SetRefresh is a one-shot request. Slots whose room no longer matches RoomList are
            // reloaded, prices are written into the labels and characters are rebuilt. The flag is
            // then cleared, so the work runs once per request.
            if (statQuo.SetRefresh == true)
            {
                statQuo.CalculateRoomPrice();

                LoadAndPlaceChangedRooms();
                statQuo.CalculateRoomPrice();
                ReplaceRoomsCost();

                if (Application.IsPlaying(gameObject))
                {
                    CharacterObjects.Clear();
                    LoadAndPlaceCharacters();
                }
                statQuo.SetRefresh = false;
                UpdatingRooms();
            }
            // Same one-shot pattern: the defaults are written once and the flag is cleared.
            if (statQuo.GenerateDefaultSettings == true)
            {
                statQuo.WriteDownDefaultSettings();
                statQuo.GenerateDefaultSettings = false;
            }

        }

        // DateTime ticks are 100 ns each, so 50000000 is 5 s, 100000000 is 10 s and 120000000 is
        // 12 s.
        if (statQuo.OnPlanet == true)
        {
            DroidsScavengeAnim.active = true;

            // LeaveShip fires once per planet stay, on the first frame in which CurMission.EndTime
            // lies in the past.
            if (statQuo.CurMission.EndTime < System.DateTime.Now.Ticks)
            {
                if (statQuo.CurMission.EndTime < System.DateTime.Now.Ticks + 50000000)
                {
                    if (DroidsAreOut == false)
                    {
                        DroidsScavengeAnimator.SetTrigger("LeaveShip");
                        DroidsAreOut = true;
                    }

                }
            }



            // ReturnShip fires once when PlanetEndTime is more than 10 s and less than 12 s ahead
            // of now. A frame must fall inside that 2 s window for it to fire.
            if(statQuo.CurMission.PlanetEndTime > System.DateTime.Now.Ticks + 100000000)
            {
                if (statQuo.CurMission.PlanetEndTime < System.DateTime.Now.Ticks + 120000000)
                {
                    if (DroidsAreIn == false)
                    {
                        DroidsScavengeAnimator.SetTrigger("ReturnShip");
                        DroidsAreIn = true;
                    }

                }
            }
            
        }
        else
        {
            DroidsAreOut = false;
            DroidsAreIn = false;

            DroidsScavengeAnim.active = false;
        }
    }

    




    /// <summary>
    /// For each index i it creates an empty holder named i under Characters and instantiates the
    /// prefab whose path is built from the CharacterCode. It then hands the matching Character to
    /// the prefab's walk component. A missing prefab is logged and leaves an empty holder, and
    /// CharacterObjects then has fewer entries than CharacterList, so the indices of the two lists
    /// no longer line up.
    /// </summary>
    void LoadAndPlaceCharacters()
    {
        CharacterList = statQuo.CharacterList;

        GameObject newObj;
        foreach (Transform character in Characters.transform)
        {
            // Destroy is deferred to the end of the frame, so the old holders still exist while
            // the new ones are added.
            Destroy(character.gameObject);
        }

        int CharacterAmount = CharacterList.Count;
        for (int i = 0; i < CharacterAmount; i++)
        {
            newObj = new GameObject(i.ToString());
            ParentAndZero(newObj, Characters);


            ObjectToLoad = Resources.Load("95_Sprites/10_Characters/" + CharacterList[i].CharacterCode + "_AI_WalkPath") as GameObject;

            if (ObjectToLoad != null)
            {
                GameObject characterObject = Instantiate(ObjectToLoad, new Vector3(0, 0, 0), Quaternion.identity);
                CharacterObjects.Add(characterObject);
                ParentAndZero(characterObject, newObj);

                characterObject.GetComponent<CharacterWalkMechanism>().character = statQuo.CharacterList[i];

            }
            else
            {
                Debug.Log("Missing AI Prefab");
            }
        }


    }

    /// <summary>
    /// Reloads every slot, whatever it currently holds.
    /// </summary>
    void LoadAndPlaceAllRooms()
    {
        Rooms = statQuo.RoomList;
        int RoomAmount = Rooms.Length;
        for (int i = 0; i < RoomAmount; i++)
        {
            LoadAndPlaceRoom(i);
        }
    }

    void LoadAndPlaceChangedRooms()
    {
        Rooms = statQuo.RoomList;
        int RoomAmount = Rooms.Length;
        for (int i = 0; i < RoomAmount; i++)
        {
            // A slot whose child is not named RoomCode + "(Clone)" is reloaded. A slot with no
            // children never enters the loop, so it is not filled here.
            foreach(Transform room in transform.Find("ST/" + ST.name + "/" + statQuo.Ship + "/Room_Locations/Room_Location_" + i))
            {
               

                if (room.name != Rooms[i].RoomCode + "(Clone)")
                {
                    LoadAndPlaceRoom(i);
                }
            }
            
        }

        // Runs after the rooms because a newly loaded cargo room comes with empty item slots.
        UpdateCargo();






    }

    /// <summary>
    /// Empties the slots Item_0 to Item_12, then places up to four copies of inventory entry k in
    /// slot Item_k. The folder name is the first 10 characters of the ItemCode.
    /// </summary>
    public void UpdateCargo()
    {
        for (int i = 0; i < 13; i++)
        {
            GameObject CargoItemLocation = CargoRoom.transform.Find("Rm050_Carg/ItemsLocations/Item_" + i).gameObject;
            List<GameObject> allChildren = new List<GameObject>();
            foreach (Transform child in CargoItemLocation.transform) 
            {
                allChildren.Add(child.gameObject);
            }

            // The children are collected first and then destroyed, because DestroyImmediate
            // removes them from the transform at once, which would change the child list while it
            // is being walked.
            allChildren.ForEach((child) => DestroyImmediate(child));
        }
        for (int k = 0; k < statQuo.Inventory.Count; k++)
        {

            ObjectToLoad = Resources.Load("40_item/" + statQuo.Inventory[k].ItemCode.Substring(0, 10) + "/" + statQuo.Inventory[k].ItemCode) as GameObject;
            if (ObjectToLoad != null)
            {
                GameObject CargoItemLocation = CargoRoom.transform.Find("Rm050_Carg/ItemsLocations/Item_" + k).gameObject;



                for (int j = 0; j < statQuo.Inventory[k].Amount; j++)
                {

                    // At most four copies are placed, for j from 0 to 3, each shifted 0.002 along
                    // local x. For example, j = 3 sits at 0.006, and j = 4 breaks out of the loop.
                    if (j < 4)
                    {
                        GameObject NewRendered_Item = Instantiate(ObjectToLoad, new Vector3(0, 0, 0), Quaternion.identity);


                        GameObject newObj2 = new GameObject();
                        ParentAndZero(newObj2, CargoItemLocation);
                        newObj2.transform.localScale = new Vector3(0.012f, 0.012f, 0.012f);
                        newObj2.transform.localEulerAngles = new Vector3(0f, -90, 0f);



                        newObj2.transform.localPosition = new Vector3((0.002f * j), 0f, 0f);






                        // The item is reset to identity under its holder, so the holder's 0.012
                        // scale and -90 degree turn set how it appears.
                        ParentAndZero(NewRendered_Item, newObj2);
                  
                    }
                    else
                    {
                        break;
                    }
                }
               
                


               
                
            }
            else
            {
                
                Debug.Log("Item missing!");
            }
        }
    }

   











   



    /// <summary>
    /// In each slot it looks for a child whose name contains "Lckd", then a Canvas child under it
    /// and a Text child under that. It writes the current RoomCurPrice in bold rich text, so every
    /// locked room shows the same price.
    /// </summary>
    void ReplaceRoomsCost()
    {
        
        
            int RoomAmount = Rooms.Length;
            for (int k = 0; k < RoomAmount; k++)
            {
                foreach (Transform child in transform.Find("ST/" + ST.name + "/" + statQuo.Ship + "/Room_Locations/Room_Location_" + k))
                {
                    if(child.name.Contains("Lckd"))
                    {
                        foreach (Transform child_2 in child)
                        {
                            if (child_2.name.Contains("Canvas"))
                            {

                                foreach (Transform child_3 in child_2)
                                {
                                    if (child_3.name.Contains("Text"))
                                    {
                                        UnityEngine.UI.Text text = child_3.GetComponent<UnityEngine.UI.Text>();
                                        if (text != null)
                                        {
                                            text.text = "<b>" + statQuo.RoomCurPrice.ToString() + "</b>";
                                        }






                                    }


                                }
                            }
                        }
                    }
                }
            }
       
    }

    /// <summary>
    /// Instantiates the room prefab first and clears the slot after that. If the prefab is missing,
    /// the slot keeps its old content and Room becomes null.
    /// </summary>
    void LoadAndPlaceRoom(int RoomNmb)
    {
        





        ObjectToLoad = Resources.Load("05_room/" + Rooms[RoomNmb].RoomCode) as GameObject;



        


            if (ObjectToLoad != null)
            {

                Room = Instantiate(ObjectToLoad, new Vector3(0, 0, 0), Quaternion.identity);

                GameObject RoomDestroy = transform.Find("ST/" + ST.name + "/" + statQuo.Ship + "/Room_Locations/Room_Location_" + RoomNmb).gameObject;
                List<GameObject> allChildren = new List<GameObject>();
                foreach (Transform child in RoomDestroy.transform) 
                {
                    allChildren.Add(child.gameObject);
                }
                allChildren.ForEach((child) => DestroyImmediate(child));


                ParentAndZero(Room, RoomDestroy);
            }
            else
            {
                Debug.Log("MISSING ROOM!");
                Room = null;
            }
            // Whenever the cargo slot is loaded, CargoRoom follows it, and it becomes null if that
            // prefab was missing.
            if (statQuo.RoomList[RoomNmb].RoomCode == "Rm050_Carg") { CargoRoom = Room; }
    }

    

    /// <summary>
    /// Replaces the content of the child "ST" with the ship set prefab. It then caches the exhaust,
    /// the two exterior meshes and the droid animator, finding each by a path built from the set
    /// name and the ship name.
    /// </summary>
    void PlaceST()
    {

        ObjectToLoad = Resources.Load("00_set/" + statQuo.Ship) as GameObject;



        if (ObjectToLoad != null)
        {
            ST = Instantiate(ObjectToLoad, new Vector3(0, 0, 0), Quaternion.identity);
        }

        // If the prefab is missing, ST keeps its earlier instance and the old content stays in
        // place.
        if (ST != null)
        {
            GameObject GO_ST = transform.Find("ST").gameObject;
            foreach (Transform child in GO_ST.transform)
            {
                DestroyImmediate(child.gameObject, false);
            }
            ParentAndZero(ST, GO_ST);
        }

        Exhaust = transform.Find("ST/" + ST.name + "/" + statQuo.Ship + "/EXHAUST").gameObject;

        ShipExtPlanet = transform.Find("ST/" + ST.name + "/" + statQuo.Ship + "/MESH/ShipExtPlanet").gameObject;
        ShipExtSpace = transform.Find("ST/" + ST.name + "/" + statQuo.Ship + "/MESH/ShipExtSpace").gameObject;



        DroidsScavengeAnim = transform.Find("DroidsScavengeAnim").gameObject;
        DroidsScavengeAnimator = DroidsScavengeAnim.GetComponent<Animator>();

    }

    /// <summary>
    /// Runs from Start and whenever the location changes. The folder name is the first 10
    /// characters of Location.
    /// </summary>
    void PlaceBG()
    {

        ObjectToLoad = Resources.Load("20_bg/" + statQuo.Location.Substring(0,10) + "/" + statQuo.Location) as GameObject;



        if (ObjectToLoad != null)
        {
          
            BG = Instantiate(ObjectToLoad, new Vector3(0, 0, 0), Quaternion.identity);
            
        }



        if (BG != null)
        {
            GameObject GO_BG = transform.Find("BG").gameObject;
            foreach (Transform child in GO_BG.transform)
            {
                DestroyImmediate(child.gameObject, false);
            }
            ParentAndZero(BG, GO_BG);
        }


        GameObject a;
        // The background prefab must contain a child named after the location that holds the
        // animator.
        a = BG.transform.Find(statQuo.Location).gameObject;
        animatorBG = a.GetComponent<Animator>();

    }

    /// <summary>
    /// Assigning transform.parent keeps the world pose, so position, rotation and scale are reset
    /// afterwards to make the child sit exactly at its parent.
    /// </summary>
    void ParentAndZero(GameObject child, GameObject parent)
    {
        child.transform.parent = parent.transform;
        child.transform.localPosition = new Vector3(0, 0, 0);
        child.transform.localEulerAngles = new Vector3(0, 0, 0);
        child.transform.localScale = new Vector3(1, 1, 1);
    }
}
