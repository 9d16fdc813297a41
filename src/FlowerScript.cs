/*
 * Sinks a child transform when something enters the trigger and bounces it back to its starting
 * height when something leaves.
 */
using UnityEngine;
using DG.Tweening;

public class FlowerScript : MonoBehaviour
{
    [SerializeField]
    private Transform child;
    private float localY;
    [SerializeField]
    private float timer = 0.2f;

	void Start () {
        localY = child.localPosition.y;	
	}

    void OnTriggerEnter(Collider collider)
    {
        // Objects on the Cube or Background layers don't press the flower down, while an exit from
        // any collider restores the height.
        if (collider.gameObject.layer != LayerMask.NameToLayer("Cube") && collider.gameObject.layer != LayerMask.NameToLayer("Background"))
        {
            child.DOLocalMoveY(-0.5f, timer);
        }
    }

    void OnTriggerExit(Collider collider)
    {
        TweenParams tParams = new TweenParams().SetEase(Ease.OutBounce);
        child.DOLocalMoveY(localY, timer).SetAs(tParams);
    }
}
