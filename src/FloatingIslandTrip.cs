/*
 * Makes an object bob endlessly on its local Y axis, with a direction, amplitude and speed picked
 * at random when it starts, so each instance gets its own values.
 */
using UnityEngine;
using DG.Tweening;

public class FloatingIslandTrip : MonoBehaviour
{
    bool goingUp;
    [SerializeField]
    private float minSpeed;
    [SerializeField]
    private float maxSpeed;
    private float currentSpeed;
    [SerializeField]
    private float minYDistanceToGoTo;
    [SerializeField]
    private float maxYDistanceToGoTo;
    private float currentYDistanceToGoTo;

    [SerializeField]
    private Ease ease;

    // Start is called before the first frame update
    void Start()
    {
        // Integer Random.Range excludes its upper bound, so this picks 0 or 1 with equal odds.
        goingUp = Random.Range(0, 2) == 1 ? true : false;
        currentYDistanceToGoTo = Random.Range(minYDistanceToGoTo, maxYDistanceToGoTo);
        currentSpeed = Random.Range(minSpeed, maxSpeed);
        TweenParams tweenParams = new TweenParams().SetLoops(-1, LoopType.Yoyo).SetEase(ease);
        if (goingUp)
        {
            // Duration is distance over speed: a target of 2, a start of 0.5 and a speed of 0.5
            // give 3 s, and Yoyo with -1 loops swings back and forth forever.
            transform.DOLocalMoveY(currentYDistanceToGoTo, (currentYDistanceToGoTo - transform.localPosition.y) / currentSpeed).SetAs(tweenParams);
        }
        else
        {
            transform.DOLocalMoveY(-currentYDistanceToGoTo, Mathf.Abs(-currentYDistanceToGoTo - transform.localPosition.y) / currentSpeed).SetAs(tweenParams);
        }

    }
}
