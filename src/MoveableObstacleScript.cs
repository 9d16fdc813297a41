/*
 * Makes a block movable but not standable before the base setup runs, then puts it on the
 * MoveableObjects layer. Highlighting only toggles objectHighlightParticle, when one is assigned.
 */
using UnityEngine;

public class MoveableObstacleScript : BlockScript
{
    public GameObject objectHighlightParticle;
    public Material highLightMaterial;
    public MeshRenderer targetMeshRenderer;

    private Material _previousMaterial;
    private Material[] _currentMaterials;

    protected override void Start()
    {
        canStandOn = false;
        canMove = true;
        base.Start();
        gameObject.layer = LayerMask.NameToLayer("MoveableObjects");
    }

    public override void Highlight(bool isActive)
    {
        if (objectHighlightParticle != null)
        {
            objectHighlightParticle.SetActive(isActive);
        }
    }
}
