using UnityEngine;

/// <summary>
/// Animates Laser Visuals
/// </summary>
public class AnimateLaser : MonoBehaviour
{
    /// <summary>
    /// Animation speed
    /// </summary>
    [SerializeField]
    private float animationSpeed = 0.5f;

    /// <summary>
    /// Line renderer of the laser
    /// </summary>
    private LineRenderer laser;

    /// <summary>
    /// Material used, generally the transparent material
    /// </summary>
    private Material mat;

    /// <summary>
    /// Index of the material to animate
    /// </summary>
    private int materialIndex;

    /// <summary>
    /// Rate of scrolling along x axis
    /// </summary>
    private Vector2 uvAnimationRate;

    /// <summary>
    /// Current texture offset
    /// </summary>
    private Vector2 uvOffset;

    /// <summary>
    /// texture name
    /// </summary>
    string textureName = "_MainTex";
 
    void Start()
    {
        laser = transform.GetComponent<LineRenderer>();
        uvOffset = Vector2.zero;
        uvAnimationRate = new Vector2(animationSpeed, 0.0f);

        laser.loop = false;
        // Tiling repeats the texture along the line, so a moving offset shows as scrolling.
        laser.textureMode = LineTextureMode.Tile;
    }

    void LateUpdate()
    {
        // The offset keeps advancing while the laser is hidden. At speed 0.5 it scrolls half a
        // texture per second, one full repeat every 2 seconds.
        uvOffset += (-uvAnimationRate * Time.deltaTime);
        if (laser.enabled)
        {
            // Reading .materials gives this renderer its own instances, so other lasers are
            // unaffected.
            laser.materials[materialIndex].SetTextureOffset(textureName, uvOffset);
        }
    }
}
