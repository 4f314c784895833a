/*
 * Holds an inspector-edited list of Panel objects, with a note shown in the inspector beside it.
 */
using System.Collections.Generic;
using UnityEngine;

public class PanelLog : MonoBehaviour
{
	void Start()
	{
	}

	void Update()
	{
		Panel test = panelList[0];

	}

	/// <summary>
	/// TextArea makes the inspector show this string as a multi-line box.
	/// </summary>
	[TextArea]
	public string Notes = "Remember for the variable texts. To put the following words in the texts to be replaced: NameText, ItemText, LocationText, TimeText.";
	public List<Panel> panelList = new List<Panel>();
}
