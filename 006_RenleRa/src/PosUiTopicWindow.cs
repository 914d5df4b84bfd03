/*
 * A pop-up list of choices: it shows each topic's Name as a button and calls the topic's Trigger
 * when it is picked, which also closes the window.
 */
using System.Collections.Generic;
using SYNETOR.Core;
using UnityEngine;

public class PosUiTopicWindow : MonoBehaviour
{
	private readonly List<IAction> topics = new List<IAction>();
	private bool isShown;

	public static PosUiTopicWindow Create()
	{
		return PosGuiLayers.CreateGUILayer<PosUiTopicWindow>("Topic Window", true);
	}

	public void AddAndShowTopic(IAction topic)
	{
		topics.Add(topic);
		isShown = true;
	}

	public void RemoveTopic(string name)
	{
		topics.RemoveAll(t => t.Name == name);
	}

	public void ClearTopics()
	{
		topics.Clear();
	}

	public void Dismiss()
	{
		isShown = false;
	}

	public void OnGUI()
	{
		GUI.depth = -5;
		if (!isShown || topics.Count == 0)
			return;
		float scale = PosUiFitter.GetScaleFactor();
		float width = 500f * scale;
		float height = 70f * scale;
		Rect area = PosUiFitter.GetGUIRect();
		float y = area.center.y - topics.Count * height / 2f;
		foreach (IAction topic in topics.ToArray())
		{
			if (GUI.Button(new Rect(area.center.x - width / 2f, y, width, height - 10f * scale), topic.Name))
			{
				isShown = false;
				topic.Trigger();
			}
			y += height;
		}
	}
}
