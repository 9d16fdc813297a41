using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Spawns Ripple images under this object; each grows to MaxSize at Speed while fading from
/// StartColor to EndColor.
/// </summary>
public class UIRipple : MonoBehaviour
{
	public Color StartColor = Color.white;
	public Color EndColor = Color.white;
	public float Speed = 1f;
	public float MaxSize = 4f;

	/// <summary>
	/// The ripple is placed at offset from this object's centre.
	/// </summary>
	public void CreateRipple(Vector2 offset)
	{
		GameObject rippleObject = new GameObject("Ripple", typeof(RectTransform));
		rippleObject.transform.SetParent(transform, false);
		rippleObject.GetComponent<RectTransform>().anchoredPosition = offset;
		rippleObject.AddComponent<Image>();

		Ripple ripple = rippleObject.AddComponent<Ripple>();
		ripple.Speed = Speed;
		ripple.MaxSize = MaxSize;
		ripple.StartColor = StartColor;
		ripple.EndColor = EndColor;
	}
}
