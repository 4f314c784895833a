using UnityEngine;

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

	public int CurStoryPoint = -1;
	public Result ResultOfYES = new Result();
	public Result ResultOfNO = new Result();
	public Result ResultOfSELL = new Result();
	public Result ResultOfEvent = new Result();

	[HideInInspector] public GameObject ParentContent;
	[HideInInspector] public GameObject Camera;
	[HideInInspector] public float AimPanelsAtCamera;
	[HideInInspector] public GameObject StatQuo;
	[HideInInspector] public GameObject Story;

	public void AnswerYes()
	{
	}

	public void AnswerNo()
	{
	}

	public void AnswerSell()
	{
	}
}
