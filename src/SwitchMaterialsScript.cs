using UnityEngine;

/// <summary>
/// Generic function to change material of any object
/// </summary>
public class SwitchMaterialsScript : MonoBehaviour
{
    private MeshRenderer meshRenderer;

    [SerializeField]
    private Material[] materials;

    private void Start()
    {
        meshRenderer = GetComponent<MeshRenderer>();
    }

    /// <summary>
    /// Changes Object's Material
    /// </summary>
    /// <param name="i">Index of the material to use</param>
    public void SwitchMaterial(int i)
    {
        // An index at or past the end is ignored, while a negative index throws.
        if (i < materials.Length)
        {
            // Assigning .material gives this renderer its own copy, and only its first material
            // slot is replaced.
            meshRenderer.material = materials[i];
        }
    }

}
