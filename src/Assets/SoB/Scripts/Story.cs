/*
 * Turns a selection in the scene into story progress. Each frame Update watches SelectedObject: it
 * lights the object's Outline and, for objects tagged as items or NPCs, loads a StoryEvent prefab
 * from Resources and hands it references back to this object. The Yes, No and Sell button handlers
 * pass the answer to the active StoryEvent, or to the shuttle event when that has a story point.
 * They then start coroutines that apply batteries, characters, items and story-point jumps to
 * StatQuo once EventIsActive is false. ActivateButtons mirrors, fills and scales in an answer
 * panel, and ScaleOutAndDeactivate later hides it and clears ActiveButtons. Start must run before
 * any of this, because it resolves ButtonsFLIP, sceneChanger, statQuo and gesture_System.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System;
using cakeslice;


public class Story : MonoBehaviour {
	//Aim the Panel at the Camera
	[Range(0.0f, 1.0f)]public float AimPanelsAtCamera = 0.75f;
	/// <summary>
	/// ActivateButtons sets this to 1 or -1. SetRotateCam copies it into FlipX, and the int
	/// overload of SetStencilAndTextOnDescendants multiplies text x-scale by it.
	/// </summary>
	int PanelFlip = 1; //for flipping the panel between left and right
	int PlanetDurationSecs = 600; //default travel time in seconds, for on/off planet (mission travel)
	bool keyReset = true;


	AudioSource audioSource;

	/// <summary>
	/// Resolved in Start as the grandparent of Buttons_YesNo. Setting its x-scale to -1 mirrors the
	/// whole button set.
	/// </summary>
	GameObject ButtonsFLIP;
	/// <summary>
	/// Holds the most recent Resources.Load result. LoadStoryEvent, ActivateButtons and AddItem all
	/// overwrite it.
	/// </summary>
	GameObject ObjectToLoad;
	/// <summary>
	/// Latch that stops Update from handling the same selection again on later frames. The release
	/// block in Update clears it once CurStoryEvent is null.
	/// </summary>
	bool HoldOnToSelected = false;
	[Header("NEW part")]
	public GameObject SelectedObject; //This is the active(lit up) object that can be interacted with
	private SceneChanger sceneChanger;
	private Vector3 ScrnPosStart;
	private bool MouseDown = false;
	/// <summary>
	/// Set by ActivateButtons. The answer handlers read its Animator, and ScaleOutAndDeactivate
	/// hides it and sets it back to null, so an answer needs ActivateButtons to have run first.
	/// </summary>
	private GameObject ActiveButtons;
	public bool TestTouch; //boolean to allow for testing, if press state turned on
	//These are for moving the camera to a room to focus on something
	[Header("Connect these to the scene elements")]
	public GameObject PanelLog;
	public GameObject StatQuo;
	/// <summary>
	/// Component cached from the StatQuo object in Start. Every battery, item, character, room and
	/// story-point change goes through it.
	/// </summary>
	private StatQuo statQuo;
	public GameObject ParentContent;
	public Camera MainSetCamera;
	Gesture_system gesture_System;
	public GameObject Camera;
	public GameObject SetAll;
	public GameObject Buttons_YesNo;
	public GameObject Buttons_GiveSellRefuse;
	Animator Buttons_Animator;
	public GameObject Text_ETA;
	public GameObject ShpTracker;
	public GameObject DroidTracker;
	private GameObject DroidTrackerLoot;
	public GameObject BarToPlanet;
	public GameObject BarOnPlanet;
	public GameObject Batt_Text;


	[Header("old parts")]
	public long MissionSpeed = 1; 

	[Header("StoryEvent part")]
	//To trigger for on Screen story event
	//This is the next part you will add buttons etc to trigger the events
	public bool EventIsActive; //So we know if we have an active story event or not
	public GameObject CurStoryEvent; //For loading the Story Point event on the screen, so we can access its details
	/// <summary>
	/// Component of CurStoryEvent, set by LoadStoryEvent. The answer handlers fall back to it, and
	/// ResultOfEvent uses only this one.
	/// </summary>
	private StoryEvent storyEvent;
	public GameObject CurShuttleEvent;
	/// <summary>
	/// The answer handlers prefer this when CurShuttleEvent exists and its CurStoryPoint is above
	/// -1. Update re-enables it on every frame with no active event.
	/// </summary>
	private StoryEvent ShuttleEvent;
	/// <summary>
	/// Holds the selected object's name only during the Update pass that loads it, and is set back
	/// to null at the end of that pass.
	/// </summary>
	public string StoryEventToLoad;

	[Header("Sequence Panels Objects")]
	public GameObject SequenceMain;
	public GameObject LoadTransPanels;
	public GameObject TransPanelLog;



	Renderer rend;


	/// <summary>
	/// Name, Item, Location and TravelTime are copied from statQuo.CurMission in ActivateButtons.
	/// They are then substituted for the NameText, ItemText, LocationText and TimeText
	/// placeholders.
	/// </summary>
	private string Name;
	private string Item;
	private string Location;
	private int TravelTime;

	bool onlyTouched = false;
	/// <summary>
	/// Builds the "Room_Location_" name in AddCharacter. As an int field it starts at 0.
	/// </summary>
	private int RoomNumber;
	/// <summary>
	/// When set, Update recenters and zooms the camera on the first frame with no active event,
	/// then clears the flag.
	/// </summary>
	bool ZoomOutAfterEventTrigger = false;

	public bool TouchOnDoor; //This prevents the doors from being auto-opened and closed and instead checks if the detected object is a door


	// Use this for initialization
	void Start () {



		RegisterForNotif();

		audioSource = GetComponent<AudioSource>();
		if(audioSource == null)
		{
			Debug.Log("MISSING Audio Source on Story Object for Storypoint progression");
		}

		// Two levels up from Buttons_YesNo, so both button sets live under the object this
		// mirrors.
		ButtonsFLIP = Buttons_YesNo.transform.parent.parent.gameObject;


		// The leading slash makes Find match only a root-level object named SceneChanger.
		sceneChanger = GameObject.Find("/SceneChanger").GetComponent<SceneChanger>();

		statQuo = StatQuo.GetComponent<StatQuo>();

		// Both answer panels stay hidden until ActivateButtons shows one.
		Buttons_YesNo.active = false;
		Buttons_GiveSellRefuse.active = false;

		DroidTracker.active = false;
		// Requires DroidTracker to have at least two children, since index 1 is the second.
		DroidTrackerLoot = DroidTracker.transform.GetChild(1).gameObject;


		SequenceMain.active = false;

		gesture_System = MainSetCamera.gameObject.GetComponent<Gesture_system>();

		TouchOnDoor = false;

	}
	
	// Update is called once per frame
	void Update () {
		// If we have a Story Event "Object" selected, and there is no Story Event active, make sure we only load once...so it is it's own trigger.
		if(SelectedObject != null && CurStoryEvent == null && !HoldOnToSelected)
		{
			// Outline color 1 marks the held selection, and the release block below sets it back
			// to 0.
			Outline outline = SelectedObject.gameObject.GetComponent<Outline>();
			if (outline != null)
			{
				outline.color = 1;
			}
			HoldOnToSelected = true;


			// Matches "Door" anywhere in the name, not only at the start.
			if (SelectedObject.name.Contains("Door"))
			{
				// Drops the first five characters, so "Door_Room03" gives "Room03" as the
				// SceneName. A name shorter than five characters would throw.
				string RoomNmbr = SelectedObject.name.Substring(5);
				sceneChanger.SceneName = RoomNmbr;

				TouchOnDoor = true;
				
			}

			// Contains("Item") already matches "Item_Msg".
			if (SelectedObject.tag.Contains("Item_Msg") || SelectedObject.tag.Contains("Item"))
			{
				StoryEventToLoad = SelectedObject.name;
				LoadStoryEvent(StoryEventToLoad);
				EventIsActive = true;
				// Recomputed here, so an item that is not a door sets TouchOnDoor back to false
				// even if the door branch ran.
				TouchOnDoor = SelectedObject.name.Contains("Door");


			}
			if(SelectedObject.tag.Contains("NPC"))
			{
				StoryEventToLoad = SelectedObject.name;
				LoadStoryEvent(StoryEventToLoad);
				EventIsActive = true;
				TouchOnDoor = SelectedObject.name.Contains("Door");
			}
			// Cleared so the name only lives for this one load.
			StoryEventToLoad = null;

		}

		// Runs in the same frame as the block above. If nothing was loaded, for example a door
		// with no Item or NPC tag, the outline goes 1 then 0 and the selection is released
		// straight away, after SceneName has been set.
		if (CurStoryEvent == null && SelectedObject != null && HoldOnToSelected)
		{
			Outline outline = SelectedObject.gameObject.GetComponent<Outline>();
			if (outline != null)
			{
				outline.color = 0;
			}

			
			SelectedObject = null;
			HoldOnToSelected = false;
		}

		// Only with TestTouch on does a key or button press record the pointer position, and never
		// while an event is active.
		if(TestTouch && Input.anyKeyDown && !EventIsActive)
		{
			
				ScrnPosStart = Input.mousePosition;
				MouseDown = true;

		}


		// Keeps the shuttle event enabled on every frame with no active event.
		if(ShuttleEvent != null && !EventIsActive)
		{
			ShuttleEvent.enabled = true;
		}

		// Arguments are Z=0, Y=11, zoom on, X=7.54 and return on end, in CenterCamToPosition's
		// parameter order.
		if(ZoomOutAfterEventTrigger && !EventIsActive) //Needed to enable Zoom Out after Title event triggers
		{
			CenterCamToPosition(0, 11, true, 7.54f, true);
			ZoomOutAfterEventTrigger = false;
		}


	}

	/// <summary>
	/// The folder is the first 10 characters of the name, so names need at least 10. A name ending
	/// in "var" picks a random variant: "Ev050_Shop_var" can load
	/// "90_StoryEvent/Ev050_Shop/Ev050_Shop_var_2". Any other name walks down from
	/// statQuo.StoryPoint to 0 and takes the first "&lt;name&gt;_&lt;x&gt;" found, so StoryPoint 5
	/// with prefabs _0 and _3 gives _3.
	/// </summary>
	private void LoadStoryEvent(string StoryEventToLoad)
	{

		// Check if $var, if it then pull random 4 options
		
		if(StoryEventToLoad.Substring(StoryEventToLoad.Length - 3, 3) == "var")
		{
			// The int overload of Random.Range excludes its maximum, so variants 0 to 3 are
			// possible.
			int rInt = UnityEngine.Random.Range(0, 4);
			ObjectToLoad = Resources.Load("90_StoryEvent/" + StoryEventToLoad.Substring(0, 10) + "/" + StoryEventToLoad + "_" + rInt) as GameObject;
		}
		else
		{
			ObjectToLoad = null;
			// Counts down and includes 0, so the newest variant that does not exceed the story
			// point wins.
			for (int x = statQuo.StoryPoint; x > -1; x--)
			{
				ObjectToLoad = Resources.Load("90_StoryEvent/" + StoryEventToLoad.Substring(0, 10) + "/" + StoryEventToLoad + "_" + x) as GameObject;

				if(ObjectToLoad != null)
				{
					break;
				}
			}

		}

		// The unsuffixed prefab is the fallback for both branches, including a missing random
		// variant.
		if(ObjectToLoad == null)
		{
			ObjectToLoad = Resources.Load("90_StoryEvent/" + StoryEventToLoad.Substring(0, 10) + "/" + StoryEventToLoad) as GameObject;
		}

		if (ObjectToLoad != null)
		{
			// Fields are assigned after Instantiate, so the new StoryEvent sees them from its
			// Start onward but not during Awake.
			CurStoryEvent = Instantiate(ObjectToLoad, new Vector3(0, 0, 0), Quaternion.identity);
		}

		//grab script from that instantiated object, so we can use those parameters
		storyEvent = CurStoryEvent.GetComponent<StoryEvent>();

		//pass parameters we need into the story scripts parameters

		storyEvent.ParentContent = ParentContent;
		storyEvent.Camera = Camera;
		storyEvent.AimPanelsAtCamera = AimPanelsAtCamera;


		storyEvent.StatQuo = StatQuo;
		storyEvent.Story = this.gameObject;

	}

	/// <summary>
	/// Depth-first. For every descendant whose name contains "Text", this sets x-scale to Flip
	/// outright rather than multiplying it, so -1 gives -1 whatever the previous value was.
	/// </summary>
	void SetStencilAndTextOnDescendants(Transform parent, float Flip)
	{
		// Loop through all the children of a gameobject, and place 
		foreach (Transform child in parent)
		{
			SetStencilAndTextOnDescendants(child, Flip);

			if (child.name.Contains("Text"))
			{
				child.transform.localScale = new Vector3(Flip, child.transform.localScale.y, child.transform.localScale.z);
			}
		}
	}

	/// <summary>
	/// Only a Flip of exactly 1 counts as unmirrored; any other value mirrors. PanelFlip must be
	/// set here before SetRotateCam reads it below.
	/// </summary>
	public void ActivateButtons(GameObject ButtonObject, float Flip)
	{
		if (Flip == 1)
		{
			ButtonsFLIP.transform.localScale = new Vector3(1, 1, 1);
			PanelFlip = 1;
		}
		else
		{
			ButtonsFLIP.transform.localScale = new Vector3(-1, 1, 1);
			PanelFlip = -1;
		}

		SetStencilAndTextOnDescendants(ButtonObject.transform, Flip);

		ActiveButtons = ButtonObject;
		// The scale captured before zeroing is the target ScaleIn grows back to.
		Vector3 SaveScale = ButtonObject.transform.localScale;

		// Zeroed before activation so the panel never appears for a frame at full size.
		ButtonObject.transform.localScale = new Vector3(0, 0, 0);

		ButtonObject.active = true;

		//This is the new stuff, if we load a thumbs up/down let us load them here.

		string EventToLoad = "Ev060_Thnk_01";
		GameObject LoadProp = ButtonObject.transform.Find("EV").gameObject;
		// Requires at least one entry in CharacterList. The first character's code picks the
		// thinking face.
		string FaceToLoad = statQuo.CharacterList[0].CharacterCode + "_Thinking_01";
		GameObject Current_Panel = null;

		// If the thinking panel is already under EV, nothing is reloaded. Current_Panel then stays
		// null, so the face and text pass below is skipped as well.
		if(ButtonObject.transform.Find("EV/Ev060_Thnk_01") == null)
		{


			// Destroy takes effect at the end of the frame, so the old children still exist while
			// the new panel is parented.
			foreach (Transform child in LoadProp.transform)
			{
				// Destroy all the "old" main set images
				Destroy(child.gameObject);
			}

			//Load the prop image
			ObjectToLoad = Resources.Load("10_event/" + EventToLoad.Substring(0, 10) + "/" + EventToLoad) as GameObject;

			if(ObjectToLoad != null)
			{

				Current_Panel = Instantiate(ObjectToLoad, new Vector3(0, 0, 0), Quaternion.identity);

				// Parenting and resetting the transform must come before SetRotateCam, which
				// searches this panel for "ALL/Rotate".
				ParentAndZero(Current_Panel, LoadProp);

				//Aim Prop at camera function
				SetRotateCam(Current_Panel);
				
				//Sort out the stencils
				SetStencilAndTextOnDescendants(Current_Panel.transform, Flip);


			}
			else
			{
				Debug.Log("MISSING EVENT!");
			}

		}

		if (Current_Panel != null)
		{
			// The face goes into the panel's FG holder. As above, an existing face of the same
			// name is kept.
			LoadProp = Current_Panel.transform.Find("ALL/Rotate/FG").gameObject;
			if (Current_Panel.transform.Find("ALL/Rotate/FG/" + FaceToLoad) == null)
			{
				foreach (Transform child in LoadProp.transform)
				{
					// Destroy all the "old" main set images
					Destroy(child.gameObject);
				}

				ObjectToLoad = Resources.Load("30_fg/" + FaceToLoad.Substring(0, 10) + "/" + FaceToLoad) as GameObject;

				if(ObjectToLoad != null)
				{
					
					//Load the thumb (prop image?)

					GameObject Current_Prop = Instantiate(ObjectToLoad, new Vector3(0, 0, 0), Quaternion.identity);


					ParentAndZero(Current_Prop, LoadProp);


					//Sort out the stencils
					Name = statQuo.CurMission.Name;
					Item = statQuo.CurMission.Item;
					Location = statQuo.CurMission.Location;
					TravelTime = statQuo.CurMission.TravelTimeMins;
					// Stencil 100 is applied to the whole new panel, and its text placeholders are
					// replaced with the mission fields copied just above.
					SetStencilAndTextOnDescendants(100, Current_Panel.transform);

				}
			}

		}

		//Then scale in

		StartCoroutine(ScaleIn(ButtonObject, SaveScale, 7));

	}

	/// <summary>
	/// After the answer is applied, the buttons play their YES animation. ScaleOutAndDeactivate
	/// then waits 2 seconds, shrinks them at speed 7 and resets their scale to (1,1,1).
	/// </summary>
	public void AnswerYes()
	{
		StoryEvent StoryEvent_Temp = null;
		// The && short-circuits, so ShuttleEvent is only read when CurShuttleEvent is set.
		if (CurShuttleEvent != null && ShuttleEvent.CurStoryPoint > -1)
		{
			StoryEvent_Temp = ShuttleEvent;
		}
		else
		{
			StoryEvent_Temp = storyEvent;
		}
		
		if (StoryEvent_Temp != null)
		{
			StoryEvent_Temp.AnswerYes();

			// Each non-zero or non-empty result field starts its own coroutine, and each one waits
			// for EventIsActive to turn false.
			if(StoryEvent_Temp.ResultOfYES.AddBatteries != 0)
			{
				StartCoroutine(AddBatteries(StoryEvent_Temp.ResultOfYES.AddBatteries));
			}
			if(StoryEvent_Temp.ResultOfYES.AddCharacter != "")
			{
				StartCoroutine(AddCharacter(StoryEvent_Temp.ResultOfYES.AddCharacter));
			}
			if(StoryEvent_Temp.ResultOfYES.AddItem != "")
			{
				StartCoroutine(AddItem(StoryEvent_Temp.ResultOfYES.AddItem));
				// Needs a CharacterWalk in the scene. Its droidInvWalk receives the same item
				// code, including a leading "-".
				if(FindObjectOfType<CharacterWalk>().droidInvWalk != null)
				{
					FindObjectOfType<CharacterWalk>().droidInvWalk.AddItemToNPC(StoryEvent_Temp.ResultOfYES.AddItem);
				}
			}
			// 0 means no jump, so story point 0 cannot be set through this path.
			if(StoryEvent_Temp.ResultOfYES.GotoStoryPoint != 0)
			{
				StartCoroutine(GotoStoryPoint(StoryEvent_Temp.ResultOfYES.GotoStoryPoint));
			}
		}
		 
		// Uses whatever panel ActivateButtons last showed.
		Buttons_Animator = ActiveButtons.GetComponent<Animator>();
		Buttons_Animator.SetBool("Buttons_YesNo_AnswerYES", true);

		// Two seconds pass so the answer animation can play before the panel shrinks.
		StartCoroutine(ScaleOutAndDeactivate(ActiveButtons, new Vector3(1, 1, 1), 7, 2));

	}

	/// <summary>
	/// Same flow as AnswerYes, but it reads ResultOfNO and sets the NO animator bool.
	/// </summary>
	public void AnswerNo()
	{

		StoryEvent StoryEvent_Temp = null;
		if (CurShuttleEvent != null && ShuttleEvent.CurStoryPoint > -1)
		{
			StoryEvent_Temp = ShuttleEvent;
		}
		else
		{
			StoryEvent_Temp = storyEvent;
		}
		
		if (StoryEvent_Temp != null)
		{
			StoryEvent_Temp.AnswerNo();

			if(StoryEvent_Temp.ResultOfNO.AddBatteries != 0)
			{
				StartCoroutine(AddBatteries(StoryEvent_Temp.ResultOfNO.AddBatteries));
			}
			if(StoryEvent_Temp.ResultOfNO.AddCharacter != "")
			{
				StartCoroutine(AddCharacter(StoryEvent_Temp.ResultOfNO.AddCharacter));
			}
			if(StoryEvent_Temp.ResultOfNO.AddItem != "")
			{
				StartCoroutine(AddItem(StoryEvent_Temp.ResultOfNO.AddItem));
				if(FindObjectOfType<CharacterWalk>().droidInvWalk != null)
				{
					FindObjectOfType<CharacterWalk>().droidInvWalk.AddItemToNPC(StoryEvent_Temp.ResultOfNO.AddItem);
				}
			}
			if(StoryEvent_Temp.ResultOfNO.GotoStoryPoint != 0)
			{
				StartCoroutine(GotoStoryPoint(StoryEvent_Temp.ResultOfNO.GotoStoryPoint));
			}
		}
		 
		Buttons_Animator = ActiveButtons.GetComponent<Animator>();
		Buttons_Animator.SetBool("Buttons_YesNo_AnswerNO", true);

		StartCoroutine(ScaleOutAndDeactivate(ActiveButtons, new Vector3(1, 1, 1), 7, 2));

	}

	/// <summary>
	/// Same flow as AnswerYes, but it reads ResultOfSELL and sets the SELL animator bool on the
	/// current panel.
	/// </summary>
	public void AnswerSell()
	{
		
		StoryEvent StoryEvent_Temp = null;
		if (CurShuttleEvent != null && ShuttleEvent.CurStoryPoint > -1)
		{
			StoryEvent_Temp = ShuttleEvent;
		}
		else
		{
			StoryEvent_Temp = storyEvent;
		}

		if (StoryEvent_Temp != null)
		{
			StoryEvent_Temp.AnswerSell();

			if(StoryEvent_Temp.ResultOfSELL.AddBatteries != 0)
			{
				StartCoroutine(AddBatteries(StoryEvent_Temp.ResultOfSELL.AddBatteries));
			}
			if(StoryEvent_Temp.ResultOfSELL.AddCharacter != "")
			{
				StartCoroutine(AddCharacter(StoryEvent_Temp.ResultOfSELL.AddCharacter));
			}
			if(StoryEvent_Temp.ResultOfSELL.AddItem != "")
			{
				StartCoroutine(AddItem(StoryEvent_Temp.ResultOfSELL.AddItem));
				if(FindObjectOfType<CharacterWalk>().droidInvWalk != null)
				{
					FindObjectOfType<CharacterWalk>().droidInvWalk.AddItemToNPC(StoryEvent_Temp.ResultOfSELL.AddItem);
				}
			}
			if(StoryEvent_Temp.ResultOfSELL.GotoStoryPoint != 0)
			{
				StartCoroutine(GotoStoryPoint(StoryEvent_Temp.ResultOfSELL.GotoStoryPoint));
			}
		}
		 
		Buttons_Animator = ActiveButtons.GetComponent<Animator>();
		Buttons_Animator.SetBool("Buttons_YesNo_AnswerSELL", true);

		StartCoroutine(ScaleOutAndDeactivate(ActiveButtons, new Vector3(1, 1, 1), 7, 2));
	}

	/// <summary>
	/// Applies ResultOfEvent from the loaded story event only. There is no shuttle-event choice, no
	/// animation and no panel hiding.
	/// </summary>
	public void ResultOfEvent()
	{
		StoryEvent StoryEvent_Temp = storyEvent;

		if (StoryEvent_Temp != null)
		{

			if(StoryEvent_Temp.ResultOfEvent.AddBatteries != 0)
			{
				StartCoroutine(AddBatteries(StoryEvent_Temp.ResultOfEvent.AddBatteries));
			}
			if(StoryEvent_Temp.ResultOfEvent.AddCharacter != "")
			{
				StartCoroutine(AddCharacter(StoryEvent_Temp.ResultOfEvent.AddCharacter));
			}
			if(StoryEvent_Temp.ResultOfEvent.AddItem != "")
			{
				StartCoroutine(AddItem(StoryEvent_Temp.ResultOfEvent.AddItem));
				if(FindObjectOfType<CharacterWalk>().droidInvWalk != null)
					{
						FindObjectOfType<CharacterWalk>().droidInvWalk.AddItemToNPC(StoryEvent_Temp.ResultOfEvent.AddItem);
					}
			}
			if(StoryEvent_Temp.ResultOfEvent.GotoStoryPoint != 0)
			{
				StartCoroutine(GotoStoryPoint(StoryEvent_Temp.ResultOfEvent.GotoStoryPoint));
			}
		}
		
	}



	/// <summary>
	/// Deferred until no event is active. A negative value lowers the count.
	/// </summary>
	IEnumerator AddBatteries(int Batteries)
	{
		yield return new WaitUntil(() => !EventIsActive);
		statQuo.Batteries = statQuo.Batteries + Batteries;
	}
	IEnumerator GotoStoryPoint(int StoryPoints)
	{
		yield return new WaitUntil(() => !EventIsActive);
		
		// Replaces the story point rather than adding to it.
		statQuo.StoryPoint = StoryPoints;

	}
	/// <summary>
	/// Only the two codes below get display names; any other code gets an empty name. The character
	/// is placed in room RoomNumber, and SetRefresh is raised.
	/// </summary>
	IEnumerator AddCharacter(string CharacterCode) // Add Mel the AI(oid) to the game.
	{
		yield return new WaitUntil(() => !EventIsActive);
		Debug.Log("Roomnumber " + RoomNumber);


		string name = "";
		if(CharacterCode == "Chr020_Mel")
		{
			name = "Mel";
		}
		if(CharacterCode == "Chr030_Drd")
		{
			name = "Droid";
		}

		// The room name is "Room_Location_" plus the number, so RoomNumber 0 gives
		// "Room_Location_0".
		Character Temp = new Character(CharacterCode, name, "Room_Location_" + RoomNumber, new Vector3(0,0,0));
		Temp.Room = RoomNumber;
		Temp.RoomName = "Room_Location_" + RoomNumber;
		statQuo.CharacterList.Add(Temp);
		statQuo.SetRefresh = true;
	}

	/// <summary>
	/// RoomNumber must be a valid index into statQuo.RoomList.
	/// </summary>
	IEnumerator AddRoom(string RoomCode, int RoomNumber)
	{
		yield return new WaitUntil(() => !EventIsActive);
		
		statQuo.RoomList[RoomNumber].RoomCode = RoomCode;
		statQuo.SetRefresh = true;

	}
	/// <summary>
	/// Finds "Room_Location_&lt;n&gt;" under the fixed set path and hands the top camera that
	/// position offset by -10 in z and -2 in y.
	/// </summary>
	public void CenterCamToRoomNumber(int RoomNumber) // get debug room location split between Top and Bottom camera.
	{
		GameObject Temp = SetAll.transform.Find("ST/St010_Whal(Clone)/St010_Whal/Room_Locations/Room_Location_" + RoomNumber).gameObject;
		gesture_System.CenterTopCamToLocation(Temp.transform.position.z - 10, Temp.transform.position.y - 2, false, 0);
	}


	/// <summary>
	/// Passes straight through to the gesture system. Note the argument order is Z, Y, zoom, X,
	/// return on end.
	/// </summary>
	public void CenterCamToPosition(float Z, float Y, bool ZoomTrue, float X, bool ReturnOnEnd) // get debug room location split between Top and Bottom camera.
	{
		gesture_System.CenterCamToLocation(Z, Y, ZoomTrue, X, ReturnOnEnd);
	}


	/// <summary>
	/// A leading "-" means remove. "-It010_Wrnc_01" subtracts the amount from the prefab at
	/// "40_item/It010_Wrnc/It010_Wrnc_01".
	/// </summary>
	IEnumerator AddItem(string ItemCode) // Add an item to teh Stat QUo
	{
		yield return new WaitUntil(() => !EventIsActive);

		bool RemoveItem = false;
		// An empty ItemCode would throw here; codes need at least 10 characters once the "-" is
		// stripped.
		if(ItemCode.Substring(0, 1) == "-")
		{
			RemoveItem = true;
			ItemCode = ItemCode.Substring(1);
			Debug.Log(ItemCode);
		}

		// Without this prefab, no inventory change is made, but SetRefresh is still raised.
		ObjectToLoad = Resources.Load("40_item/" + ItemCode.Substring(0, 10) + "/" + ItemCode) as GameObject;

		if (ObjectToLoad != null)
		{
			ItemVariables items = ObjectToLoad.GetComponent<ItemVariables>();
			if(items != null)
			{
				int i = 0;
				bool FoundItem = false;
				int IItem = 0;
				// The scan does not stop at a match, so the last matching entry is the one
				// changed.
				while(i < statQuo.Inventory.Count)
				{
					if(statQuo.Inventory[i].ItemCode == ItemCode)
					{
						FoundItem = true;
						IItem = i;
					}
					i++;
				}
				Item _Item = items.item;
				// The change is the prefab's Amount. With 3 stored and a prefab Amount of 1, an
				// add gives 4 and a removal gives 2.
				if(FoundItem)
				{
					if(!RemoveItem)
					{
						statQuo.Inventory[IItem].Amount = statQuo.Inventory[IItem].Amount + _Item.Amount;
					}
					else
					{
						statQuo.Inventory[IItem].Amount = statQuo.Inventory[IItem].Amount - _Item.Amount;
					}

					FoundItem = false;
				}
				else if(!RemoveItem)
				{
					// A removal of an item not in the inventory does nothing.
					statQuo.InventoryAddItem(items, _Item.Amount);
				}

			}
		}

		// Raised on every path once the wait is over.
		statQuo.SetRefresh = true;

	}

	/// <summary>
	/// Replaces the transition log with a single approach panel filled with the current mission's
	/// fields.
	/// </summary>
	void PanelSequenceLanding1()
	{
		PanelLog TransitionPanelLog = TransPanelLog.GetComponent<PanelLog>();

		//Now clear the list, and load in our panels
		TransitionPanelLog.panelList = new List<Panel>();

		Panel TempPanel = new Panel("", "", "", "", "", "", "", 0);


		TempPanel.EV = "Ev020_Estb_ApproachPlanet01";
		TempPanel.BG = "Bg040_Plnt_01_Ext";
		TempPanel.FG = "Vcl010_Whl_FlyAway_01";
		TempPanel.IT = "It000_Empt";
		TempPanel.Name = statQuo.CurMission.Name;
		TempPanel.Item = statQuo.CurMission.Item;
		TempPanel.Location = statQuo.CurMission.Location;
		TempPanel.TravelTime = statQuo.CurMission.TravelTimeMins;
		TransitionPanelLog.panelList.Add(TempPanel);
	}
	/// <summary>
	/// Same as the landing sequence, but with the leave-planet event and fly-to-camera foreground.
	/// </summary>
	void PanelSequenceLaunch1() //Leaving planet step 2, panel sequence.
	{
		PanelLog TransitionPanelLog = TransPanelLog.GetComponent<PanelLog>();

		TransitionPanelLog.panelList = new List<Panel>();

		Panel TempPanel = new Panel("", "", "", "", "", "", "", 0);

		TempPanel.EV = "Ev020_Estb_LeavePlanet01";
		TempPanel.BG = "Bg040_Plnt_01_Ext";
		TempPanel.FG = "Vcl010_Whl_FlyToCam_01";
		TempPanel.IT = "It000_Empt";
		TempPanel.Name = statQuo.CurMission.Name;
		TempPanel.Item = statQuo.CurMission.Item;
		TempPanel.Location = statQuo.CurMission.Location;
		TempPanel.TravelTime = statQuo.CurMission.TravelTimeMins;
		TransitionPanelLog.panelList.Add(TempPanel);
	}


	/// <summary>
	/// The panel needs an "ALL/Rotate" child. Destroy is deferred, so the old RotateCameraUser
	/// lingers until the end of the frame beside the new one.
	/// </summary>
	void SetRotateCam(GameObject Panel)
	{
		//Add the rotation parameters to the prop image thats flyin in
		GameObject AddCompToProp = Panel.transform.Find("ALL/Rotate").gameObject;

		Destroy(AddCompToProp.GetComponent<RotateCameraUser>());
		RotateCameraUser RotateC = AddCompToProp.AddComponent<RotateCameraUser>();
		RotateC.FlipX = PanelFlip;
		RotateC.speed = 5;
		RotateC.Camera = Camera;
		RotateC.AimPanelsAtCamera = AimPanelsAtCamera;
	}

	/// <summary>
	/// Setting transform.parent keeps the world transform, so the local values are reset afterwards
	/// to snap the child onto the parent.
	/// </summary>
	void ParentAndZero(GameObject child, GameObject parent)
	{
		
		child.transform.parent = parent.transform;
		
		child.transform.localPosition = new Vector3(0, 0, 0);
		child.transform.localEulerAngles = new Vector3(0, 0, 0);
		child.transform.localScale = new Vector3(1, 1, 1);

	}



	/// <summary>
	/// Recurses before checking each child's own text. Text x-scale is multiplied by PanelFlip, so
	/// running this twice with PanelFlip -1 restores the original direction.
	/// </summary>
	void SetStencilAndTextOnDescendants(int Nmbr, Transform parent)
	{
		// Loop through all the children of a gameobject, and place 
		foreach (Transform child in parent)
		{

			rend = child.GetComponent<Renderer>();
			if (rend != null)
			{
				// Renderer.material gives this renderer its own material instance, so the stencil
				// value does not spread to other objects sharing it.
				rend.material.SetFloat("_Stencil", Nmbr);
			}


			SetStencilAndTextOnDescendants(Nmbr, child);

			// Only children named with "Text" that also carry a UI Text are changed.
			if (child.name.Contains("Text"))//If we have a text object we may also need to update it to match the may have changed Speaker name/Char Code Etc...
			{
				Text TextObject = child.GetComponent<Text>();
				if(TextObject != null)
				{
					//If we have Text, 
					//if we are on the flipped set, we need to flip the Text in the scale to be read from left to right.
					child.transform.localScale = new Vector3(child.transform.localScale.x * PanelFlip, child.transform.localScale.y, child.transform.localScale.z);
					//be sure to set the current material
					if (!TextObject.material.name.Contains("NoStencil"))
					{
						// Loads "UI_Stencil_100" when Nmbr is 100. Text whose current material
						// name contains "NoStencil" keeps its material.
						Material mat = Resources.Load("UI_Stencil_" + Nmbr) as Material;
						if (mat != null && TextObject != null)
						{
							TextObject.material = mat;
						}
					}

					// Placeholders are replaced one after another, each on the previous result.
					string StringToFind = TextObject.text;

					TextObject.text = StringToFind.Replace("NameText", Name);

					StringToFind = TextObject.text;

					TextObject.text = StringToFind.Replace("ItemText", Item);

					StringToFind = TextObject.text;

					TextObject.text = StringToFind.Replace("LocationText", Location);

					StringToFind = TextObject.text;

					// A TravelTime of 12 gives "12 Minutes".
					TextObject.text = StringToFind.Replace("TimeText", TravelTime + " Minutes");


				}

			}
		}
	}


	/// <summary>
	/// TextString becomes part of the format string, so it must not contain braces. Ticks are
	/// 100-nanosecond units.
	/// </summary>
	private void EtaText(string TextString, Int64 Ticks)
	{
		Text text = Text_ETA.GetComponent<Text>();

		// Hours is the hour component from 0 to 23, so whole days are not shown.
		TimeSpan t = TimeSpan.FromTicks(Ticks);

		// 45 seconds shows "45", 90 seconds shows "01:30", and 3725 seconds shows "01:02:05".
		if (t.Hours == 0)
		{
			if (t.Minutes == 0)
			{
				text.text = string.Format(TextString + "{0:D2}", t.Seconds);
			}
			else
			{
				text.text = string.Format(TextString + "{0:D2}:{1:D2}", t.Minutes, t.Seconds);
			}
		}
		else
		{
			text.text = string.Format(TextString + "{0:D2}:{1:D2}:{2:D2}", t.Hours, t.Minutes, t.Seconds);
		}
	}

	/// <summary>
	/// Waits for the delay, then sets the mission step. Step 30 first moves the camera to the
	/// shuttle view.
	/// </summary>
	IEnumerator MissionStepWithDelay(int MissionStep, float delay)
	{
		yield return new WaitForSeconds(delay);

		if (MissionStep == 30) //Leave planet and move camera to shuttle
		{
			CenterCamToPosition(43.8f, 7.52f, true, 3.69f, false);
		}
		statQuo.CurMission.MissionStep = MissionStep;


	}
	/// <summary>
	/// Each frame the scale moves a fraction deltaTime*Speed toward the target and stops at 99% of
	/// its x. At speed 7 and 60 fps that is about 11.7% of the gap per frame, roughly 37 frames.
	/// </summary>
	IEnumerator ScaleIn(GameObject Object, Vector3 OriginalScale, float Speed)
	{
		while (Object.transform.localScale.x < (OriginalScale.x*0.99f))
		{
			Object.transform.localScale = Vector3.Lerp(Object.transform.localScale, OriginalScale, Time.deltaTime * Speed);
			yield return null;
		}
	}

	/// <summary>
	/// Waits WaitFor seconds, then shrinks at twice Speed until the x-scale is at most 0.01. At
	/// speed 7 and 60 fps that is about 17 frames.
	/// </summary>
	IEnumerator ScaleOutAndDeactivate(GameObject Object, Vector3 OriginalScale, float Speed, float WaitFor)
	{
		float TimeToWait = 0;
		while(TimeToWait < WaitFor)
		{
			Debug.Log("p = " + TimeToWait);
			TimeToWait += Time.deltaTime;
			yield return null;
		}

		Vector3 SmallScale = new Vector3(0, 0, 0);
		while (Object.transform.localScale.x > (SmallScale.x +0.01f))
		{
			Object.transform.localScale = Vector3.Lerp(Object.transform.localScale, SmallScale, Time.deltaTime * Speed*2);
			yield return null;
		}
		// Hides ActiveButtons, not the Object parameter, then resets Object's scale so it opens at
		// OriginalScale next time.
		ActiveButtons.active = false;
		Object.transform.localScale = OriginalScale;
		ActiveButtons = null;

		yield return null;
	}

	void RegisterForNotif()
    {
		

    }

	void ScheduleNotification(long Ticks, string Message)
    {
        

    }

    void OnApplicationPause(bool isPause)
    {
		

    }
}
