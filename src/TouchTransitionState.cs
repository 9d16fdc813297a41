/*
 * Times a touch-and-hold. While held, a circular fill follows the pointer and grows from 0 to 1.
 * Reaching the hold time moves to FloorOrObjectState. Releasing earlier picks the block under the
 * pointer and moves to ReleaseTouchFloorState.
 */
using UnityEngine;
using UnityEngine.UI;

public class TouchTransitionState : ControlsStateMachineState
{
	float timeInState;
	Image circularImage;

	public TouchTransitionState()
	{
	}

	public override void Initialize()
	{
		base.Initialize();
		circularImage = GameObject.Find("CircleTimer").GetComponent<Image>();
	}


	public override void Enter()
	{
		base.Enter();
		circularImage.enabled = true;
		// The fill and the timer are reset on each entry, so every hold starts from empty.
		circularImage.fillAmount = 0;
		timeInState = 0;
	}

	public override void Execute()
	{
		base.Execute();
		timeInState += Time.deltaTime;
		// Example: with a hold time of 0.5 s, after 0.25 s the fill is 0.5. The clamp stops it at
		// 1.
		circularImage.fillAmount = Mathf.Clamp(timeInState / controlsStateMachineScript.GetTimeToTouchHoldDefaultValue(), 0, 1);

		Vector2 localPoint = Vector2.zero;
		// The pointer is converted into the canvas's local space and raised 100 units, so the
		// circle sits above the finger.
		RectTransformUtility.ScreenPointToLocalPointInRectangle (circularImage.canvas.transform as RectTransform, Input.mousePosition, circularImage.canvas.worldCamera, out localPoint);
		localPoint += Vector2.up * 100;
		circularImage.rectTransform.anchoredPosition = localPoint;

		// The hold check comes before the release check. A release on the same frame the time runs
		// out still counts as a hold.
		if(controlsStateMachineScript.GetTimeToTouchHoldDefaultValue() <= timeInState)
		{
			machine.ChangeState<FloorOrObjectState>();
		}
		else if(Input.GetMouseButtonUp(0))
		{
			int layer_cube = LayerMask.NameToLayer("Cube");
			// The mask limits the block lookup to the "Cube" layer.
			int layerMask = 1 << layer_cube;
			controlsStateMachineScript.theBlockScript = controlsStateMachineScript.IdentifyBlockScriptThatWasClickedOn(layerMask);
			machine.ChangeState<ReleaseTouchFloorState>();
		}
	}

	public override void Exit()
	{
		base.Exit();
		circularImage.enabled = false;
	}
}
