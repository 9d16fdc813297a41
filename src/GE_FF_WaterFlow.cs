/*
 * Scrolls the renderer's main texture offset every frame at constant rates, so the offset grows
 * linearly with elapsed time.
 */
using UnityEngine;

public class GE_FF_WaterFlow : MonoBehaviour
{
	public float m_SpeedU = 0.1f;
	public float m_SpeedV = -0.1f;
	
	void Update()
	{
		float newOffsetU = Time.time * m_SpeedU;
		float newOffsetV = Time.time * m_SpeedV;

		if (GetComponent<Renderer>()) 
			GetComponent<Renderer>().material.mainTextureOffset = new Vector2(newOffsetU, newOffsetV);
	}
}
