using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// The controls state entered when the player holds on a movable block. On Enter, it starts the aim
/// animation and a looping hum. If the block's group lines up with the player, it also shows the
/// tractor beam, the highlight and the direction arrows. Each frame it finds the cell under the
/// pointer and tilts the group toward that cell, but only along an active arrow. On release, it
/// stores the clamped cell in the state machine script and moves to ReleaseTouchObjectState. Exit
/// undoes all the visual effects.
/// </summary>
public class TouchObjectState : ControlsStateMachineState
{
	private AudioClip hummingSound;
	private AudioSource ac;
	int xClickedOn;
	int zClickedOn;
	Image circularImage;

	public TouchObjectState()
	{
	}

	public override void Initialize()
	{
		base.Initialize();
		circularImage = GameObject.Find("CircleTimer").GetComponent<Image>();
		hummingSound = Resources.Load <AudioClip>("Audio/SFX - Humming");
	}

	public override void Enter()
	{
		base.Enter();
		controlsStateMachineScript.playerScript.GetAnimator().Play("Aim");
		// These start from the cell stored by the state machine. If no raycast hits before
		// release, these values are the ones written back.
		xClickedOn = controlsStateMachineScript.xClickedOn;
		zClickedOn = controlsStateMachineScript.zClickedOn;

		ac = MundoSound.Play(hummingSound, true);

		// The beam, highlight and arrows appear only when this check finds a block on the same
		// axis as the player. Otherwise the state runs with just the animation and the hum.
		if(controlsStateMachineScript.theBlockScript.greaterBlockScript.BlockScriptOnSameAxis(controlsStateMachineScript.playerScript) != null)
		{
			float distance = Vector3.Distance(controlsStateMachineScript.playerScript.gameObject.transform.position, controlsStateMachineScript.theBlockScript.greaterBlockScript.gameObject.transform.position);
			// The beam length is the straight-line distance between the player and the group's
			// object.
			controlsStateMachineScript.playerScript.ToggleTractorBeam(true, distance);
			controlsStateMachineScript.playerScript.RotateToPosition(controlsStateMachineScript.theBlockScript.transform.position);

			controlsStateMachineScript.theBlockScript.Highlight(true);
			controlsStateMachineScript.theBlockScript.greaterBlockScript.MakeArrowsAppear(true, controlsStateMachineScript.playerScript.xPositionInGrid, controlsStateMachineScript.playerScript.zPositionInGrid);
		}

	}

	public override void Execute()
	{
		bool lookFor = true;
		base.Execute();
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		// The raycast reaches at most 100 units. A miss keeps the last cell and tilt.
		if (Physics.Raycast(ray, out hit, 100))
		{
			controlsStateMachineScript.CalculateWhichSquareIsHit(hit, out xClickedOn, out zClickedOn);
			// The differences give only the direction from the block to the pointer; their size is
			// not used.
			int difX = xClickedOn - controlsStateMachineScript.theBlockScript.xPositionInGrid;
			int difZ = zClickedOn - controlsStateMachineScript.theBlockScript.zPositionInGrid;
			float x = 0;
			float z = 0;
			bool leftIsActive = controlsStateMachineScript.theBlockScript.greaterBlockScript.TheLeftArrow() != null && controlsStateMachineScript.theBlockScript.greaterBlockScript.TheLeftArrow().activeSelf == lookFor;
			bool rightIsActive = controlsStateMachineScript.theBlockScript.greaterBlockScript.TheRightArrow() != null && controlsStateMachineScript.theBlockScript.greaterBlockScript.TheRightArrow().activeSelf == lookFor;
			bool downIsActive = controlsStateMachineScript.theBlockScript.greaterBlockScript.TheDownArrow() != null && controlsStateMachineScript.theBlockScript.greaterBlockScript.TheDownArrow().activeSelf == lookFor;
			bool upIsActive = controlsStateMachineScript.theBlockScript.greaterBlockScript.TheUpArrow() != null && controlsStateMachineScript.theBlockScript.greaterBlockScript.TheUpArrow().activeSelf == lookFor;

			// Example: block at x 3, pointer at x 1 gives difX = -2, so x = -1 if the left arrow
			// is active. If that arrow is inactive, x stays 0 and there is no tilt on that axis.
			if(leftIsActive || rightIsActive)
			{
				if(difX < 0 && leftIsActive)
				{
					x = -1;
				}
				else if(difX > 0 && rightIsActive)
				{
					x = 1;
				}
			}

			if(downIsActive || upIsActive)
			{
				if(difZ < 0 && downIsActive)
				{
					z = -1;
				}
				else if(difZ > 0 && upIsActive)
				{
					z = 1;
				}
			}

			// Tilt is sent every frame, so moving the pointer back over the block (difference 0)
			// resets it to 0, 0.
			controlsStateMachineScript.theBlockScript.greaterBlockScript.TiltModel(x, z);
			controlsStateMachineScript.theBlockScript.greaterBlockScript.MakeAllArrowsStraight();
		}

		if(Input.GetMouseButtonUp(0))
		{
			// The cell is clamped to 0–7 on each axis, so -1 becomes 0 and 9 becomes 7.
			controlsStateMachineScript.xClickedOn = Mathf.Clamp(xClickedOn, 0, 7);
			controlsStateMachineScript.zClickedOn = Mathf.Clamp(zClickedOn, 0, 7);
			machine.ChangeState<ReleaseTouchObjectState>();
		}
	}

	public override void Exit()
	{
		// The circle timer is hidden here as well as in TouchTransitionState's Exit.
		circularImage.enabled = false;
		base.Exit();
		if(ac != null)
		{
			ac.Stop();
		}
		controlsStateMachineScript.theBlockScript.Highlight(false);
		controlsStateMachineScript.playerScript.ToggleTractorBeam(false, 0);
		controlsStateMachineScript.theBlockScript.greaterBlockScript.MakeArrowsAppear(false, controlsStateMachineScript.playerScript.xPositionInGrid, controlsStateMachineScript.playerScript.zPositionInGrid);
		// The group is returned to its normal rotation and position with argument 0.
		controlsStateMachineScript.theBlockScript.greaterBlockScript.ReturnToNormalRotationAndPosition(0);
		controlsStateMachineScript.theBlockScript.greaterBlockScript.MakeAllArrowsStraight();
	}

}
