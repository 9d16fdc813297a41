/*
 * Every Rate seconds, asks the UIRipple component to create a ripple at Offset. If colours are
 * listed, it then sets the component's start and end colour to the next one, cycling through the
 * list.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(UIRipple))]
public class RippleTimer : MonoBehaviour {

	public List<Color> Colors = new List<Color>();
	public Vector2 Offset;
	public float Rate;
	/// <summary>
	/// Starts at 0, so the first ripple appears once Time.time reaches Rate.
	/// </summary>
	private float lastRippleTime;
	private int ColorIndex;

	// Update is called once per frame
	void Update () 
	{
		if(Time.time - lastRippleTime >= Rate)
		{
			GetComponent<UIRipple>().CreateRipple(Offset);
			lastRippleTime = Time.time;
			if(Colors.Count > 0)
			{
				GetComponent<UIRipple>().StartColor = Colors[ColorIndex];
				GetComponent<UIRipple>().EndColor = Colors[ColorIndex];
				ColorIndex++;
				// Wraps the index; with 3 colours it goes 0, 1, 2, 0. Colours are set after
				// CreateRipple, so each one applies to the following ripple.
				ColorIndex = ColorIndex%Colors.Count;
			}
		}
	}
}
