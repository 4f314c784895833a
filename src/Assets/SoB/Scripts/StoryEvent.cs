/*
 * Start takes the event's children as its panels in order, hides them, moves the event under
 * ParentContent and shows panel 0. Every mouse release then shows the next panel or, after the
 * last, ends the event. The panel at QuestionPanel sets WaitForAnswer, which blocks advancing
 * until one of the Answer methods clears it. Story, ParentContent and Camera must be assigned
 * before Start runs. EndEvent calls Story.ResultOfEvent, clears EventIsActive and destroys the
 * event.
 */
using System.Collections.Generic;
using UnityEngine;

/// The story event on a "90_StoryEvent/..." prefab: its children are its panels, shown one a tap;
/// a question panel waits for Story's answer buttons; at the end Story applies the results.
public class StoryEvent : MonoBehaviour
{
	[System.Serializable]
	public class Result
	{
		public int AddBatteries;
		public string AddCharacter = "";
		public string AddItem = "";
		public int GotoStoryPoint;
	}

	[Header("Question")]
	public int QuestionPanel = -1; //the panel that asks, -1 = no question
	public bool GiveSellRefuse; //the question is give/sell/refuse instead of yes/no

	[Header("Results")]
	public Result ResultOfYES = new Result();
	public Result ResultOfNO = new Result();
	public Result ResultOfSELL = new Result();
	public Result ResultOfEvent = new Result();

	[HideInInspector] public int CurStoryPoint = -1; //the panel shown, -1 = not running
	[HideInInspector] public GameObject ParentContent;
	[HideInInspector] public GameObject Camera;
	[HideInInspector] public float AimPanelsAtCamera;
	[HideInInspector] public GameObject StatQuo;
	[HideInInspector] public GameObject Story;

	private Story story;
	private List<GameObject> panels = new List<GameObject>();
	private bool WaitForAnswer;

	void Start()
	{
		story = Story.GetComponent<Story>();
		foreach (Transform child in transform)
		{
			panels.Add(child.gameObject);
			child.gameObject.SetActive(false);
		}
		// The children are collected before reparenting, so the panel list holds only the event's
		// own children.
		transform.parent = ParentContent.transform;
		ShowPanel(0);
	}

	void Update()
	{
		if (!WaitForAnswer && Input.GetMouseButtonUp(0))
		{
			// With two panels, panel 0 shows at Start, the first release shows panel 1 and the
			// second ends the event. If panel 1 is the question, releases are ignored until it is
			// answered.
			if (CurStoryPoint + 1 < panels.Count)
			{
				ShowPanel(CurStoryPoint + 1);
			}
			else
			{
				EndEvent();
			}
		}
	}

	void ShowPanel(int PanelNmbr)
	{
		CurStoryPoint = PanelNmbr;
		if (PanelNmbr >= panels.Count)
		{
			return;
		}
		panels[PanelNmbr].SetActive(true);
		SetRotateCam(panels[PanelNmbr]);

		if (PanelNmbr == QuestionPanel)
		{
			WaitForAnswer = true;
			story.ActivateButtons(GiveSellRefuse ? story.Buttons_GiveSellRefuse : story.Buttons_YesNo, 1);
		}
	}

	void SetRotateCam(GameObject Panel)
	{
		Transform Rotate = Panel.transform.Find("ALL/Rotate");
		if (Rotate != null)
		{
			// Any earlier rotator is removed before a new one is added, so reshowing a panel does
			// not stack them. In Unity, Destroy takes effect at the end of the frame, so both
			// exist briefly.
			Destroy(Rotate.GetComponent<RotateCameraUser>());
			RotateCameraUser RotateC = Rotate.gameObject.AddComponent<RotateCameraUser>();
			RotateC.speed = 5;
			RotateC.Camera = Camera;
			RotateC.AimPanelsAtCamera = AimPanelsAtCamera;
		}
	}

	public void AnswerYes()
	{
		// The three answer methods all do the same thing here: each only lets taps advance the
		// panels again.
		WaitForAnswer = false;
	}

	public void AnswerNo()
	{
		WaitForAnswer = false;
	}

	public void AnswerSell()
	{
		WaitForAnswer = false;
	}

	void EndEvent()
	{
		story.ResultOfEvent();
		story.EventIsActive = false;
		// The panel index is set back to -1 before the object is destroyed.
		CurStoryPoint = -1;
		Destroy(gameObject);
	}
}
