using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Lays out the panels of panelLog as a vertical strip inside ParentContent, slides them in from
/// below, pans them upward over a black backdrop, then flies them off and rebuilds the page.
/// </summary>
public class LoadTransPanels : MonoBehaviour
{
	//Sequence
	public bool IsSequenceInGame;
	float PanelDelay = 0.8f;
	float PanelDelayBase = 0.8f;
	float SeqTimeCount;
	float SeqTime = 2.3f;
	float PanSpeed = 0.05f;
	float LerpSpeed = 10;
	float DestroyTime;
	bool Cleanup;
	public GameObject SequenceMain;


	public bool Unload;
	public GameObject PanelLog;
	public GameObject ParentContent;
	RectTransform rectTransform;

	//camera
	public GameObject Camera;
	[Range(0, 1f)]
	public float AimPanelsAtCamera;

	//scaling panels
	public float Edge = 0.05f;               //offset (scale) from edges of the story content          
	public float ScaleStart = 1.595687f;     //these numbers are based on the ScaleOffset Function
	float ScaleOffset;

	public GameObject[] PanelArray;
	public Vector3[] PositionGoalArray;

	//panel Layout
	Vector3 PanelPos = new Vector3(0.5f, 0.5f, 0.5f);
	Vector3 PrevPanelPos = new Vector3(0.5f, -0.5f, 0.5f);
	float PanelScale = 1;					//scale of object of panel
	float PrevPanelScale = 1;				//scale of object of panel
	bool LineBreak = true;
	float PanelPropX = 1;					//proportion of size of image of panel
	float PanelPropY = 1;					//proportion of size of image of panel
	float PrevPanelPropY = 1;               //proportion of size of image of panel of the previuous panel   
	int PanelFlip = 1;                      //PanelPropX = PanelPropX*PanelFlip

	//panel components 
	GameObject EV;
	GameObject BG;
	GameObject FG;
	GameObject IT;
	string Name;
	string Item;
	string Location;
	int TravelTime;
	int PnlNmbr;

	Renderer rend;               //used for stencil
	PanelLog panelLog;
	float width, height;
	bool FillPage = true;

	//black background
	GameObject BlackBG;
	Renderer BlackBGRenderer;
	GameObject BlackFG;
	Renderer BlackFGRenderer;
	Vector3 BGPosGoal;

	// Use this for initialization
	void Start()
	{
		SetScaleOffsetBasedOnScreen();
		rectTransform = ParentContent.GetComponent<RectTransform>();
		width = rectTransform.rect.width;
		height = rectTransform.rect.height;

		panelLog = this.PanelLog.GetComponent<PanelLog>();
		// This array is replaced a few lines below by one sized to the panel list, so its length
		// of 10 is never used.
		PanelArray = new GameObject[10];                //initialy 10 panels could be filled initialy
		PositionGoalArray = new Vector3[panelLog.panelList.Count];

		SeqTimeCount = 0;

		PanelArray = new GameObject[panelLog.panelList.Count];
		// A near-zero delay makes the reveal test in Update pass for every panel at once.
		// ClearAndDestroyContent restores PanelDelayBase for later runs.
		PanelDelay = 0.00001f;

	}

	void Update()
	{
		// Runs before the Unload check so that an Unload raised at the end of the sequence is
		// handled in the same frame.
		SequenceInGame();

		if (Unload == true)
		{
			ClearAndDestroyContent();
			PanelPos = new Vector3(0.5f, 0.5f, 0.5f);                   //reset This
			PrevPanelPos = new Vector3(0.5f, -0.5f, 0.5f);              //reset This
			PrevPanelScale = 1;                                         //reset This
			// The rebuild happens on the next frame, because this branch returns before the
			// FillPage block.
			FillPage = true;
			Unload = false;
			return;
		}


		if (FillPage == true)
		{
			if (IsSequenceInGame == true)
			{
				PanelArray = new GameObject[panelLog.panelList.Count];
			}

			int AmountPanels = panelLog.panelList.Count;
			PnlNmbr = 0;
			for (int i = 0; i < AmountPanels; i++)
			{
				Destroy(PanelArray[i]);                                    //break down existing 
				PositionGoalArray[i] = new Vector3(0f, 0f, 0f);
				CreatePanelLayout(i);
			}
			FillPage = false;
			return;		
		}

		for (int i = 0; i < PanelArray.Length; i++)
		{
			// Panel i starts moving only after i * PanelDelay seconds. With a delay of 0.8 and
			// SeqTimeCount 1.7, the ratio is 2.125, so panels 0 to 2 move.
			if (i >= (SeqTimeCount) / PanelDelay)
			{
				break;
			}

			PnlNmbr = i;
			//position
			float newY = PanelArray[PnlNmbr].transform.localPosition.y;
			newY = Mathf.Lerp(newY, PositionGoalArray[PnlNmbr].y, Time.deltaTime * LerpSpeed);
			// Only y eases toward the goal, while x and z jump straight to it.
			PanelArray[PnlNmbr].transform.localPosition = new Vector3(PositionGoalArray[PnlNmbr].x, newY, PositionGoalArray[PnlNmbr].z);
		}


	}

	void ClearAndDestroyContent()
	{
		int AmountPanels = panelLog.panelList.Count;
		for (int i = 0; i < AmountPanels; i++)
		{
			Destroy(PanelArray[i]);                                    //break down existing 
			PositionGoalArray[i] = new Vector3(0f, 0f, 0f);            //break down existing 
			PnlNmbr = i + 1;
		}
		PanelDelay = PanelDelayBase;
	}

	//CREATE CONTENT
	void CreatePanelLayout(int PnlNmbr)                        //create the page in the world content
	{
		LoadPanel(PnlNmbr);                                         //load up panels from LoadPanel 
		PanelArray[PnlNmbr] = EV;                                       //store this panel
		PlacePanel(PnlNmbr,EV,PositionGoalArray[PnlNmbr], BG, FG, IT); //place pannels in content 
	}

	void LoadPanel(int PnlNmbr)
	{
		Panel panel = panelLog.panelList[PnlNmbr];

		//add the texts
		this.Name = panel.Name;
		this.Item = panel.Item;
		this.Location = panel.Location;
		this.TravelTime = panel.TravelTime;

		//load the resources for the scripted event
        GameObject obj = Resources.Load("10_event/"+ panel.EV.Substring(0, 10)+"/" + panel.EV) as GameObject;
		if (obj != null)
		{
			EV = Instantiate(obj, new Vector3(0, 0, 0), Quaternion.identity);
		}
		else
		{
			Debug.Log("MISSING EVENT!"); EV = null;
		}

		//load the resources for the background
        obj = Resources.Load("20_bg/" + panel.BG.Substring(0, 10) + "/" + panel.BG) as GameObject;
        if (obj != null)
		{
			BG = Instantiate(obj, new Vector3(0, 0, 0), Quaternion.identity);
		}

		//load the resources for the foreground
		obj = Resources.Load("30_fg/" + panel.FG) as GameObject;
		obj = Resources.Load("30_fg/" + panel.FG.Substring(0, 10) + "/" + panel.FG) as GameObject;
		if (obj != null)
		{
			FG = Instantiate(obj, new Vector3(0, 0, 0), Quaternion.identity);
		}

		//load the resources for the item
        obj = Resources.Load("40_item/" + panel.IT.Substring(0, 10) + "/" + panel.IT) as GameObject;
        if (obj != null)
		{
			IT = Instantiate(obj, new Vector3(0, 0, 0), Quaternion.identity);
		}
	}

	void PlacePanel(int Nmbr, GameObject Panel, Vector3 PositionGoal, GameObject BG, GameObject FG, GameObject IT)
	{
		// Assigning parent keeps the world transform, so the panel's local position and scale are
		// set explicitly further down.
		Panel.transform.parent = ParentContent.transform;
		//position graph

		//bg fg it  objects
		if(BG!=null)
		{
			GameObject BGPos = Panel.transform.Find("ALL/Rotate/BG").gameObject;
			ParentAndZero(BG, BGPos);
		}
		if (FG != null)
		{
			GameObject FGPos = Panel.transform.Find("ALL/Rotate/FG").gameObject;
			ParentAndZero(FG, FGPos);
		}
		if (IT != null)
		{
			GameObject ITPos = Panel.transform.Find("ALL/Rotate/IT").gameObject;
			ParentAndZero(IT, ITPos);
		}

		GameObject plane = Panel.transform.Find("ALL/StencilPlane").gameObject;

		//rotate the panels
		Panel.transform.localEulerAngles = new Vector3(0, 180, 0);

		//scale this knob here to make the pannels smaller or bigger
		Vector3 scale = Panel.transform.localScale;
		
		float CurScrnProp = (float)Screen.width / Screen.height;
		Debug.Log("CurScrnProp " + CurScrnProp);

		// Random.Range with ints excludes the maximum, so this gives 0 to 4 and a 1 in 5 chance.
		if (UnityEngine.Random.Range(0, 5) == 0)						//1/5 chance to flip
		{
			PanelFlip = -1;												//flipped
		}
		else
		{
			PanelFlip = 1;
		}

		PanelScale = 1;

		PanelPos.x = 0.5f;

		PanelPropX = 1;
		// PanelPropY is only set for these events. Any other event keeps the value left by the
		// previous panel.
		if (EV.name.Contains("Ev010_HorB"))
		{			
			PanelPropY = 0.21f;               //special condition  for aspect ratio
		}
		if (EV.name.Contains("Ev020_Estb"))
		{
			PanelPropY = 12800f/12800f;               //special condition  for aspect ratio
		}


		// Stacks this panel under the previous one in units of the container width. Only the new
		// half-height is divided by CurScrnProp. Example: previous y -0.5, scale 1, prop 1, and a
		// 16:9 screen gives -0.5 + 0.5 + 0.5 / 1.778 ≈ 0.281.
		PanelPos = new Vector3(0.5f,
			PrevPanelPos.y + (((PrevPanelScale * PrevPanelPropY) * 1) / 2) + ((PanelScale * PanelPropY) * 1) / 2 / CurScrnProp,
			PrevPanelPos.z);

		LineBreak = true;


		// Layout y grows downward, so it is negated and scaled by the container width in pixels.
		PositionGoalArray[Nmbr] = new Vector3(width * PanelPos.x, -width * PanelPos.y, 0f);
		
		// Starts each panel below the content, 3000 further for each index (0 at -6000, 1 at
		// -9000), so the lerp in Update slides them up in order.
		Panel.transform.localPosition = new Vector3(0, -3000 * (2 + Nmbr / 1), 0);

		plane.transform.localScale = new Vector3(1.1f, 1f / CurScrnProp, 1);		//the editable numbers here are the x and z axis

		// Edge is subtracted per axis as a fraction of the prefab scale after ScaleOffset is
		// applied. Only x carries the flip sign.
		Panel.transform.localScale = scale * PanelScale * ScaleOffset;
		//flips the x pannel if needed *PanelFlip and 
		Panel.transform.localScale = new Vector3((Panel.transform.localScale.x - Edge * scale.x) * PanelFlip,
			Panel.transform.localScale.y - Edge * scale.y,
			Panel.transform.localScale.z - Edge * scale.z);		//minus some edge
	

		//remember last position
		PrevPanelPos = PanelPos;
		PrevPanelScale = PanelScale;
		PrevPanelPropY = PanelPropY;
		//end of position graph

		// +1 because Stencil value in the shader starts with 1
		SetStencilAndTextOnDescendants(Nmbr + 1, Panel.transform);

		SetRotateCam(Panel);        //for the hmd perspective and rotation like a wheel
		// The container height reaches the bottom edge of the last placed panel, in pixels.
		rectTransform.sizeDelta = new Vector2(width, (PrevPanelPos.y + ((PrevPanelScale * PrevPanelPropY) * 1) / 2) * width);			//keep expanding container
	}

	void SetRotateCam(GameObject Panel)
	{		
		GameObject Rotate = Panel.transform.Find("ALL/Rotate").gameObject;
		Destroy(Rotate.GetComponent<RotateCameraUser>());			//prevoius
		RotateCameraUser rcu = Rotate.AddComponent<RotateCameraUser>();
		rcu.FlipX = PanelFlip;
		rcu.speed = 5;
		rcu.Camera = Camera;
		rcu.AimPanelsAtCamera = AimPanelsAtCamera;
	}

	void ParentAndZero(GameObject child, GameObject parent)             //for bg and fg and item setter
	{
		child.transform.parent = parent.transform;
		// Resets the child's local pose to the slot after reparenting, since reparenting alone
		// keeps the old world pose.
		child.transform.localPosition = new Vector3(0f, 0f, 0f);        //zero these
		child.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
		child.transform.localScale = new Vector3(1f, 1f, 1f);
	}

	//UI MATERIALS IT CONTENT
	void SetStencilAndTextOnDescendants(int Nmbr, Transform parent)
	{
		foreach (Transform child in parent)
		{
			rend = child.GetComponent<Renderer>();				//3D object materials
			if (rend != null)
			{
				// Reading .material creates a per-renderer instance, so this value does not leak
				// into the shared material.
				rend.material.SetFloat("_Stencil", Nmbr);		//3D object materials
			}

			//Recursion
			SetStencilAndTextOnDescendants(Nmbr, child);

			//UI
			if (child.name.Contains("Text"))
			{			
				Text text = child.GetComponent<Text>();
				
				if (text != null)
				{
					//Mirror flip text panels
					child.transform.localScale = new Vector3(child.transform.localScale.x * PanelFlip, child.transform.localScale.y, child.transform.localScale.z);

					 
					if (text.material.name.Contains("NoStencil") == false) // dont add stencil on UI
					{
						// Needs one UI_Stencil_N material in Resources for each panel number. If
						// it is missing, the text keeps its current material.
						Material material = Resources.Load("UI_Stencil_" + Nmbr) as Material;		//Stencil Text material for the UI
						if (material != null & text != null)
						{
							text.material = material;
						}
					}

					//this code replaces the demo placeholder strings with the data passed from the sheet to the proper UI elements
					string strTemp = text.text;
					text.text = strTemp.Replace("NameText", Name);

					strTemp = text.text;
					text.text = strTemp.Replace("ItemText", this.Item);

					strTemp = text.text;
					text.text = strTemp.Replace("LocationText", this.Location);

					strTemp = text.text;
					text.text = strTemp.Replace("TimeText", this.TravelTime + " Minutes");
				}
			}
		}
	}

	void SetScaleOffsetBasedOnScreen()
	{
		//WARNING, the plane width height only works desireably when propportion 16:9 desktop or maximized vr screen

		float CurScrnProp = (float)Screen.width / Screen.height;

		//this assumes the only supported screen proportiuon is 16:9 and 16:9

		//original orientation
		float OldScrnProp = 9f / 16f;

		//ScaleOffset presets						
		ScaleOffset = ScaleStart * (CurScrnProp / OldScrnProp);
	}

	void SequenceInGame()
	{

		if (Input.anyKeyDown == true)
		{
			// Any key shortens the gap between panel reveals from PanelDelayBase to 0.2 s.
			PanelDelay = 0.2f;
		}

		SeqTimeCount += Time.deltaTime;

		int AmountPanels = panelLog.panelList.Count;

		//black fade in
		if (BlackBG == null)
		{
			// Unity's == reports a destroyed object as null, so after each Destroy a new backdrop
			// is made here, starting fully transparent.
			GameObject obj = Resources.Load("10_event/Ev005_Various/Ev005_PlaneBG") as GameObject;
			if (obj != null)
			{
				BlackBG = Instantiate(obj, new Vector3(0, 0, 0), Quaternion.identity);    //instantiate as child
				BlackBG.transform.parent = ParentContent.transform;

				BlackBG.transform.localEulerAngles = new Vector3(-90, 0, 0);
				Vector3 scale = BlackBG.transform.localScale;
				BlackBG.transform.localScale = scale * PanelScale * ScaleOffset;
				BlackBG.transform.localPosition = new Vector3(rectTransform.rect.width / 2, 0, 6541);
				BlackBGRenderer = BlackBG.GetComponent<Renderer>();
				BlackBGRenderer.material.color = new Color(0f, 0f, 0f, 0f);
			}
			else
			{
				Debug.Log("MISSING BG!"); BlackBG = null;
			}
		}

		if (Cleanup == false)                                            //fade in
		{		
			// The lerp only approaches 1, so alpha is snapped to 1 once it passes 0.9.
			if (BlackBGRenderer.material.color.a < 0.9)
			{
				float newColA = BlackBGRenderer.material.color.a;
				newColA = Mathf.Lerp(newColA, 1f, Time.deltaTime * 5);   //lerp toward black BG
				BlackBGRenderer.material.color = new Color(0f, 0f, 0f, newColA);
			}
			else
			{
				BlackBGRenderer.material.color = new Color(0f, 0f, 0f, 1f);
			}
		}
		else
		{																//fade out
			float newColA = BlackBGRenderer.material.color.a;
			newColA = Mathf.Lerp(newColA, 0, Time.deltaTime * 5);    //lerp toward cleared BG
			BlackBGRenderer.material.color = new Color(0f, 0f, 0f, newColA);
		}
		//end of black fade in

		if (SeqTimeCount > SeqTime)
		{
			if (Cleanup == false)
			{
				// The Cleanup guard makes this 3000 push happen once, on the first frame past
				// SeqTime.
				for (int ii = 0; ii < AmountPanels; ii++)
				{
					PositionGoalArray[ii].y += 3000; 
				}
				Cleanup = true;
			}
			if(Cleanup == true)
			{
				LerpSpeed = 3;
				DestroyTime += Time.deltaTime;
				
				if (DestroyTime > 1f)
				{					
					Destroy(BlackBG);
					SeqTimeCount = 0;
					DestroyTime = 0;
					Cleanup = false;
					Unload = true;
					
					FillPage = true;
					LerpSpeed = 8;
					LineBreak = true;
					SequenceMain.SetActive(false);
					return;
				}			
			}
			return;
		}

		for (int i = 0; i < AmountPanels; i++)
		{
			// Pans every goal up by 5% of the container height per second.
			PositionGoalArray[i].y += rectTransform.rect.height * PanSpeed * Time.deltaTime;
		}	
	}


}
