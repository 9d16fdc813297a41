using UnityEngine;

/// <summary>
/// Expanding image that grows toward MaxSize while fading from StartColor to EndColor, then
/// destroys itself.
/// </summary>
public class Ripple : MonoBehaviour 
{
	public float Speed;
	public float MaxSize;
	public Color StartColor;
	public Color EndColor;
	// Use this for initialization
	void Start () 
	{
		transform.localScale = new Vector3(0,0,0);
		GetComponent<UnityEngine.UI.Image>().color = new Color(StartColor.r,StartColor.g,StartColor.b,1.0f);
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Lerp toward the target covers a fixed fraction each frame, so the scale only approaches
		// MaxSize; the 0.995 threshold below ends it.
		transform.localScale = Vector3.Lerp(transform.localScale,new Vector3(MaxSize,MaxSize,MaxSize),Time.deltaTime*Speed);
		GetComponent<UnityEngine.UI.Image>().color = Color.Lerp(GetComponent<UnityEngine.UI.Image>().color,new Color(EndColor.r,EndColor.g,EndColor.b,0.0f),Time.deltaTime*Speed);
		//Destroy when it's close enough
		if(transform.localScale.x >= MaxSize*0.995f)
			Destroy(gameObject);
	}
}
