using UnityEngine;
using UnityEngine.UI;

/// loads the panels headers and bgs and fg and fglow and camerapans etc.
/// script sits on maincanvas

public class LoadPanels : MonoBehaviour {

	private float PanelDelay = 0.8f; //how long inbetween each panel drops
	private float PanelDelayBase = 0.8f; //how long inbetween each panel drops
	private float LerpSpeed = 10f;

	public bool IsSequenceInGame;
	private float SeqTime;
	private float SeqTimeCount;
	private float DestroyTime;
	private float PanSpeed = 0.05f;

	private bool Cleanup; //internal

	public GameObject SequenceMain; //turns off when sequence over

	//----
	//resets scene, for loading other locations
	public bool Unload;

	public GameObject PanelLog; //where we are loading the panels from
	public GameObject ParentContent; // which object to attach panels to
	private RectTransform rectTransform;

	public GameObject Camera; // {BarCamera} : to be parented under for the rotation
	[Range (0f,1)]
	public float AimPanelsAtCamera; // parenting all the panels as children of the camera, using a rotatecamera.cs script. use in [testbar] mostly. 0.1 is perfect, testbar scene has this set.
	//rotatecameraU.cs sits on the BG, FG and IT of a panel. and there is aparent object of the panel "ALL", which this script positions as the layout processes

	public float Edge = 0.05f; // for layout (0.5f = 50% gap, infinity = same size and no gap)
	
	//we will be changing these values in scale and position to make layout fit for the locations
	public float ScaleStart = 1.595687f; //this is input scale and is a proportion to the screen
	private float ScaleOffset;

	public GameObject[] PanelArray;
	public Vector3[] PositionGoalArray;

	//internal and working
	private GameObject EV; //temporarily hold the instance of the prefab
	private GameObject BG;
	private GameObject FG;
	private GameObject IT;
	
	private string Name;
	private string Item;
	private string Location;
	private int TravelTime;

	private int PnlNmbr;

	//for the banner flip around depending on if its on the left or right of the screen
	private Renderer rend;

	// reference to the PanelLog script attached to PanelLog object, calls requests from here
	private PanelLog panelLog;

	/// <summary>
	/// The x and y values are fractions of the content width. A y start of -0.5 puts the first full
	/// panel's top edge at zero.
	/// </summary>
	private Vector3 PanelPos = new Vector3 (0.5f, 0.5f, 0.5f); //proportion from the left edge of screen, z maintains the displacement from the event placed in world space. do not use z.
	private Vector3 PrevPanelPos = new Vector3 (0.5f, -0.5f, 0.5f);
	private float PanelScale = 1f;
	private float PrevPanelScale = 1f;
	private bool LineBreak = true;
	private float PanelPropX = 1f;
	private float PanelPropY = 1f; //for resizing displacements of layout, which value are prop to panel scale AND screen size. 
	private float PrevPanelPropY = 1f;
	private int PanelFlip = 1;
	private bool FillPage = true;

	private float width;
	private float height;

	private GameObject BlackBG;
	private Vector3 BGPosGoal;


	//==================

	void Start () {
		SetScaleOffsetBasedOnScreen ();
		
		rectTransform = ParentContent.GetComponent<RectTransform>();
		width = rectTransform.rect.width;
		height = rectTransform.rect.height;
	
		panelLog = this.PanelLog.GetComponent<PanelLog>();

		// Both arrays are sized once to the list count, and Update indexes them by that count.
		PanelArray =new GameObject[panelLog.panelList.Count];
		PositionGoalArray = new Vector3[panelLog.panelList.Count];

		if (IsSequenceInGame == true) {
			SeqTimeCount = 0f;
			PanelArray =new GameObject[panelLog.panelList.Count];
		}
		// Kept above zero because it is a divisor in the reveal limit in Update.
		if (IsSequenceInGame == false) {
			//FROM PANEL LOG
			PanelDelay = 0.00001f;
		}

	}

	void Update () {

		if (IsSequenceInGame == true) {
			SequenceInGame();
		}

		// This resets the layout cursor to its start values. The return makes the rebuild happen
		// on the next frame.
		if (Unload == true) {
			ClearAndDestroyContent ();
			PanelPos = new Vector3 (0.5f, 0.5f, 0.5f);
			PrevPanelPos = new Vector3 (0.5f, -0.5f, 0.5f);
			PrevPanelScale = 1f;
			FillPage = true;
			Unload = false;
			return;
		}

		if (FillPage == true) {

			if (IsSequenceInGame == true) {
				PanelArray =new GameObject[panelLog.panelList.Count];
			}

			int listLength = panelLog.panelList.Count;
			Debug.Log ("ListLength "+listLength);
			int Nmbr = 0;
			PnlNmbr = Nmbr;
			for (; Nmbr < listLength; Nmbr++) {
			Debug.Log ("Doing Panel nmbr"+Nmbr);
			// Any previous panel at this index is removed before it is rebuilt.
			Destroy (PanelArray [Nmbr]);
			PositionGoalArray [Nmbr] = new Vector3 (0, 0, 0);
			CreatePanelLayout (Nmbr);
			}
			FillPage = false;
		}

		else {

			// Panels are revealed one per PanelDelay seconds: with PanelDelay 0.8 and SeqTimeCount
			// 2.0 the limit is 2.5, so panels 0 to 2 move. Outside a sequence every panel moves at
			// once.
			for (int Nmbr = 0; Nmbr < panelLog.panelList.Count && (Nmbr < SeqTimeCount * 1f / PanelDelay || !IsSequenceInGame); Nmbr++) {
			
				PnlNmbr = Nmbr;

				float panelY = PanelArray [PnlNmbr].transform.localPosition.y;
				// Only y is eased; x and z snap straight to the goal.
				panelY = Mathf.Lerp (panelY, PositionGoalArray [PnlNmbr].y, Time.deltaTime * LerpSpeed);

				PanelArray [PnlNmbr].transform.localPosition = new Vector3 (PositionGoalArray [PnlNmbr].x, panelY, PositionGoalArray [PnlNmbr].z);

				//panel roll back to top when it gets to bottom of screen"reset" during IsSequenceInGame
				//to mask the last panel dropping off before the screen fades
				float ScreenRatio = height / width;
				// height / ScreenRatio equals width, so this fires when a panel is deeper than one
				// content width but not yet 10% past its negative goal.
				if (IsSequenceInGame == true &&
				    PositionGoalArray [PnlNmbr].y * 1.1f < PanelArray [PnlNmbr].transform.localPosition.y &&
				    (-1 * PanelArray [PnlNmbr].transform.localPosition.y) > (height / ScreenRatio)) {
					//Move all the panels up for the last few panels
					for (int nr = 0; nr < PanelArray.Length; nr++)
						PositionGoalArray [nr].y += width * 0.1f; 
				}
			}
		}
	}

	void ClearAndDestroyContent(){
		int listLength = panelLog.panelList.Count;
		int Nmbr = 0;
		while (Nmbr < listLength) {
			Destroy (PanelArray [Nmbr]);
			PositionGoalArray [Nmbr] = new Vector3 (0, 0, 0);
			Nmbr++;
			PnlNmbr = Nmbr;
			}
		// The delay goes back to its base value, since a key press may have shortened it.
		PanelDelay = PanelDelayBase;
		}
	
	void CreatePanelLayout(int PnlNmbr){
		LoadPanel (PnlNmbr); //all the panels have a log, RandomLog is used if LoadController is an instantaneous CSV load.
		PanelArray [PnlNmbr] = EV; // so we can move the panels in place
		PlacePanel (PnlNmbr, EV, PositionGoalArray [PnlNmbr], BG, FG, IT);
	}

	void LoadPanel (int PnlNmbr) { //make instances
		Panel panel = panelLog.panelList[PnlNmbr];
		Name = panel.Name;
		Item = panel.Item;
		Location = panel.Location;
		TravelTime = panel.TravelTime;

			//EV
		var panelPrefab = (GameObject)Resources.Load ("10_event/" + panel.EV.Substring(0,10)+"/"+panel.EV);
		if (panelPrefab != null) {
			EV = Instantiate (panelPrefab, new Vector3 (0f, 0f, 0f), Quaternion.identity);
		} else {
			Debug.Log("MISSING EVENT!");
			EV = null;
		}
			//BG
		panelPrefab = (GameObject)Resources.Load ("20_bg/" + panel.BG.Substring(0,10)+"/"+panel.BG);
		if (panelPrefab != null) {
			BG = Instantiate (panelPrefab, new Vector3 (0f, 0f, 0f), Quaternion.identity);
		}
			//FG
		panelPrefab = (GameObject)Resources.Load ("30_fg/"+panel.FG);
			panelPrefab = (GameObject)Resources.Load ("30_fg/" + panel.FG.Substring(0,10)+"/"+panel.FG);
		if (panelPrefab != null) {
			FG = Instantiate (panelPrefab, new Vector3 (0f, 0f, 0f), Quaternion.identity);
		}
			//ITEM
		panelPrefab = (GameObject)Resources.Load ("40_item/" + panel.IT.Substring(0,10)+"/"+panel.IT);
		if (panelPrefab != null) {
			IT = Instantiate (panelPrefab, new Vector3 (0f, 0f, 0f), Quaternion.identity);
		}
	}

	void PlacePanel(int Nmbr, GameObject Panel, Vector3 PositionGoal, GameObject BG, GameObject FG, GameObject IT ){
		Panel.transform.parent = ParentContent.transform;

		//first getting stuff into and zeroing the BG FG and IT transforms
		//for setting the whole panel up I want the initial pos to be off screen
		if (BG != null) {
			GameObject BackG = Panel.transform.Find ("ALL/Rotate/BG").gameObject;
			ParentAndZero (BG, BackG);
		}
		if (FG != null) {
			GameObject ForeG = Panel.transform.Find ("ALL/Rotate/FG").gameObject;
			ParentAndZero (FG, ForeG);
		}
		if (IT != null) {
			GameObject Items = Panel.transform.Find ("ALL/Rotate/IT").gameObject;
			ParentAndZero (IT, Items);
		}

		GameObject RebatchPlane = Panel.transform.Find ("ALL/StencilPlane").gameObject;
		Panel.transform.localEulerAngles = new Vector3 (0, 180f, 0); //for use with a culling camera
		Vector3 ScaleOld = Panel.transform.localScale;

		//First layout calculations seperate from panelPos because of the proportional scaling needed beforehand
		
		//Proportion or Form Defaults
		if (LineBreak == false) {
			PanelPropY = 1f;
			PanelFlip = 1;
			PanelPos.y = PrevPanelPos.y; // 0 is the middle of this path
			// This is 0.5 + PrevPanelPos.x, which puts the right-hand panel of a pair on the same
			// row. For example, a left panel at x 0.2275 gives x 0.7275. PanelScale is still the
			// left panel's scale here.
			PanelPos.x = (1 - PrevPanelPos.x) / 2 + (1.5f * PrevPanelPos.x); 
			// This fills the rest of the row. With x 0.7275 and scale 0.65, PropX is (0.2725 * 2)
			// / 0.65, about 0.84.
			PanelPropX = ((1 - PanelPos.x) * 2) / (PanelScale); //to make the next 'line' flush to the left side //
			LineBreak = true;
		}
		//override for ansynchronous placement Events
		else if (EV.name.Contains ("Ev010_HorB") ||
		         EV.name.Contains ("Ev020_Estb")) {
			if (Random.Range (0, 5) == 0) {
				PanelFlip = -1;
			} else {
				PanelFlip = 1;
			}
			PanelScale = 1f;
			PanelPos.x = 0.5f; // alligned to the screen left edge, is % of screenwidth (0.5f == half width)
			PanelPropX = 1f;
			if (EV.name.Contains ("Ev010_HorB")) {
				PanelPropY = 0.21f; //same as Estb height
			}
			if (EV.name.Contains ("Ev020_Estb")) {
				PanelPropY = 1f;
			}
			// These events always start a new full-width row at x 0.5.
			PanelPos = new Vector3 (0.5f, PrevPanelPos.y + (0.5f * PrevPanelScale * PrevPanelPropY) + (0.5f * PanelPropY * PanelScale), PrevPanelPos.z);
			LineBreak = true;
		} 
		//the rest with half probability are randomised proportions
		else {
			PanelPropY = 1f;
			// If the next panel is the last one or a full-row event, this panel takes the whole
			// row. Otherwise it becomes the left half of a pair and leaves LineBreak false so the
			// next panel completes the row.
			var ListPanel2 = Nmbr + 1 < panelLog.panelList.Count ? panelLog.panelList [Nmbr + 1] : null;
			//can't be flip, must be normal so the proceeding event panel does not lap when it is 1.3 the width (aapearance wise). it is in localspace for the EVERYthing under the camera
			if (ListPanel2 == null || ListPanel2.EV.Contains ("Ev010_HorB") || ListPanel2.EV.Contains ("Ev020_Estb")) {
				PanelPropX = 1f;
				PanelScale = 1f;
				LineBreak = true;
			} else {
				LineBreak = false;
				PanelFlip = -1;
				int proportion = Random.Range (0, 4);
				if (proportion == 0) {
					PanelPropX = 0.7f;
					PanelScale = 0.65f;
				}
				if (proportion == 1) {
					PanelPropX = 0.84f;
					PanelScale = 0.65f;
				}
				if (proportion == 2) {
					PanelPropX = 0.9f;
					PanelScale = 0.6f;
				}
				if (proportion == 3) {
					PanelPropX = 0.75f;
					PanelScale = 0.6f;
				}
			}
			// Stacking adds half the previous panel's height to half this panel's height, in
			// fractions of the width. From the start value y -0.5, a full panel lands at y 0, so
			// its top edge sits at y -0.5.
			PanelPos = new Vector3 ((0.5f * PanelScale * PanelPropX), PrevPanelPos.y + (0.5f * PrevPanelScale * PrevPanelPropY) + (0.5f * PanelPropY * PanelScale), PrevPanelPos.z);
			//anything under 1f will cause the calculation on the next panel link to error
		}

		// The random hide comes first so the event-type rules below can override it.
		if (Random.Range (0, 5) == 0) {
			BG.active = false;
		}
		if (EV.name.Contains ("Ev020_Estb")) {
			BG.active = true;
		}
		if (EV.name.Contains ("Ev010_HorB")) {
			BG.active = false;
		}


		//second positioning, scaling the actual panels to the values
		PositionGoalArray [Nmbr] = new Vector3 (width * PanelPos.x, -width * PanelPos.y, 0);
		// Each panel starts further below than the last (Nmbr 3 starts at -15000), so panels drop
		// in one after another.
		Panel.transform.localPosition = new Vector3 (0.0f, -3000 * (2 + Nmbr / 1), 0.0f); //placing offscreen until after formatting
		RebatchPlane.transform.localScale = new Vector3 (1f * PanelPropX, 1f * PanelPropY, 1f);
		Panel.transform.localScale = ScaleOld * PanelScale * ScaleOffset;//set scale for layout 
		// Each axis is reduced by Edge times the prefab scale to leave a gap. The x sign carries
		// the flip.
		Panel.transform.localScale = new Vector3 (
			(Panel.transform.localScale.x - Edge * ScaleOld.x) * PanelFlip, // the flip, so requires the proceeding may not always be a prop == 1
			Panel.transform.localScale.y - Edge * ScaleOld.y,
			Panel.transform.localScale.z - Edge * ScaleOld.z); //simple merry-map gap edge using smaller


		//updating PrevloadPanelPosition reference
		PrevPanelPos = PanelPos;
		PrevPanelScale = PanelScale;
		PrevPanelPropY = PanelPropY;


		SetStencilAndTextOnDescendants (Nmbr + 1, Panel.transform);

		SetRotateCam (Panel);
		// The content height tracks the bottom edge of the last placed panel, scaled by the width.
		rectTransform.sizeDelta = new Vector2 (width, ((PrevPanelPos.y + (0.5f * PrevPanelScale * PrevPanelPropY)) * width));
		
	}
	
	void SetRotateCam (GameObject Panel) {
		GameObject RotatePnl = Panel.transform.Find ("ALL/Rotate").gameObject;
		// Destroy is deferred to the end of the frame, so the old and new components coexist for
		// the rest of this frame.
		Destroy (RotatePnl.GetComponent<RotateCameraUser> ());
		RotateCameraUser rotateCamera = RotatePnl.AddComponent<RotateCameraUser> ();
		rotateCamera.FlipX = PanelFlip;
		rotateCamera.speed = 5f;
		rotateCamera.Camera = Camera;
		rotateCamera.AimPanelsAtCamera = AimPanelsAtCamera;
	}

	void ParentAndZero (GameObject child, GameObject parent) { //parent child to UI object, and zero the child
		child.transform.parent = parent.transform;
		child.transform.localPosition = new Vector3 (0f, 0f, 0f); //local position is relative to the parent's co-ordinates
		child.transform.localEulerAngles = new Vector3 (0f, 0f, 0f);
		child.transform.localScale = new Vector3 (1f, 1f, 1f);
	}

	void SetStencilAndTextOnDescendants (int Nmbr, Transform parent) {
		
		foreach (Transform descendant in parent) {
			rend = descendant.GetComponent<Renderer>();
			if(rend != null) {
				// Each panel gets its own stencil value, starting at 1, matched by a UI_Stencil_
				// material of the same number.
				rend.material.SetFloat ("_Stencil", Nmbr);
			}
			SetStencilAndTextOnDescendants(Nmbr, descendant);
			if (descendant.name.Contains ("Text")) { //for further sorting.
				Text text = descendant.GetComponent<Text> ();
				if (text != null) {
					// Counteracts the panel's mirrored x scale, so that text on a flipped panel is
					// not shown reversed.
					descendant.transform.localScale = new Vector3(descendant.transform.localScale.x * PanelFlip, descendant.transform.localScale.y, descendant.transform.localScale.z);
					if (!text.material.name.Contains ("NoStencil")) {
						Material UIStencil = (Material)Resources.Load ("UI_Stencil_" + Nmbr);
						if (UIStencil  != null & text != null) {
							text.material = UIStencil;
						}								
					}
					//CHANGE TEXT to script values of the panel
					string message = text.text;
					// These placeholder tokens in the prefab text are replaced by this panel's
					// values.
					text.text = message.Replace ("NameText", Name);
					message = text.text;
					text.text = message.Replace ("ItemText", Item);
					message = text.text;
					text.text = message.Replace ("LocationText", Location);
					message = text.text;
					text.text = message.Replace ("TimeText", TravelTime + " Minutes");
				}
			}
		}
	}

	void SetScaleOffsetBasedOnScreen(){
		float ScreenRatio = ((float)Screen.width / Screen.height); //sets the scale of the layout to hit the exact right proportion for the edges, for my game proto this precisely wants to be 16/9
		float TheChosenRatio = 9f / 16f;
		// For a 1920x1080 screen the ratio is 1.778 / 0.5625 = 3.16, so ScaleOffset is about
		// 1.5957 * 3.16, roughly 5.04.
		ScaleOffset = ScaleStart * (ScreenRatio / TheChosenRatio);
	}


	void SequenceInGame(){ //while I'm using it

		//just for the testbar, if you press any key the delay between seqlog panels picks up the pace
		if (Input.anyKeyDown == true) {
			PanelDelay = 0.2f;
		}

		SeqTimeCount += Time.deltaTime;
		int listLength = panelLog.panelList.Count;
		// This is recomputed every frame so a key press shortens it. For example, 10 panels at 0.8
		// seconds end after 9 seconds.
		SeqTime = listLength * PanelDelay + 1;

		
		//NEW BG
		if (BlackBG == null) {
			var panelPrefab = (GameObject)Resources.Load ("10_event/Ev005_Various/Ev005_PlaneBlack");
			if (panelPrefab != null) {
				BlackBG = Instantiate (panelPrefab, new Vector3 (0f, 0f, 0f), Quaternion.identity);
				BlackBG.transform.parent = ParentContent.transform;
				BlackBG.transform.localEulerAngles = new Vector3 (0, 180f, 0); //for use with a culling camera
				Vector3 Initial = BlackBG.transform.localScale;
				BlackBG.transform.localScale = Initial * PanelScale * ScaleOffset;
				// The black plane starts ten content heights below and lerps up to the centre.
				BlackBG.transform.localPosition = new Vector3(ParentContent.GetComponent<RectTransform>().rect.width / 2, ParentContent.GetComponent<RectTransform>().rect.height * -20 / 2, 0.0f); //z will be set by forward displacement effect
				BGPosGoal = new Vector3 (ParentContent.GetComponent<RectTransform>().rect.width / 2, -ParentContent.GetComponent<RectTransform>().rect.height / 2,0.0f);
			} else {
				Debug.Log("MISSING BG!");
				BlackBG = null;
			}
		}
		float PlaneY = BlackBG.transform.localPosition.y;
		PlaneY = Mathf.Lerp (PlaneY, BGPosGoal.y, Time.deltaTime * LerpSpeed);
		BlackBG.transform.localPosition = new Vector3 (BlackBG.transform.localPosition.x, PlaneY , BlackBG.transform.localPosition.z);

		
		//END planeblack
		int nr = 0;
		if (SeqTimeCount > SeqTime) {
			if (Cleanup == false) {
				nr = 0;
				// At the end the plane is sent 15 heights up and every panel goal moves up one
				// height.
				BGPosGoal = new Vector3 (ParentContent.GetComponent<RectTransform> ().rect.width / 2, ParentContent.GetComponent<RectTransform> ().rect.height * 30 / 2, 0.0f);
				for (; nr < listLength; nr++) {
					PositionGoalArray [nr].y += ParentContent.GetComponent<RectTransform> ().rect.height * 1f;
				}
				nr = 0;
				Cleanup = true;

			}//makes all the panels jump down a screen
			if (Cleanup == true) { 
				LerpSpeed = 3f;
				DestroyTime += Time.deltaTime;
				// After one second of cleanup the flags are reset, and the next Update unloads and
				// rebuilds.
				if (DestroyTime > 1f) {
					Destroy (BlackBG);
					SeqTimeCount = 0f;
					DestroyTime = 0f;
					Cleanup = false;
					Unload = true;
					FillPage = true;
					LerpSpeed = 8f;
					LineBreak = true;
					SequenceMain.active = false;
				}
			}


		} else {
			for (; nr < listLength; nr++) {
				// This is a steady upward pan. At PanSpeed 0.05 one content height takes 20
				// seconds.
				PositionGoalArray [nr].y += ParentContent.GetComponent<RectTransform>().rect.height * PanSpeed * Time.deltaTime; 
			}
		}
	}
}
