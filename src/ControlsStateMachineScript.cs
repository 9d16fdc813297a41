using UnityEngine;
using ByTheTale.StateMachine;

/// <summary>
/// Touch-input state machine that always starts in NoTouchState.
/// </summary>
public class ControlsStateMachineScript : MachineBehaviour {

	public PlayerScript playerScript {get;set;}
	public Tilemap tilemap {get; private set;}

	[SerializeField]
	float timeToTouchHoldDefaultValue;
	public Vector3 screenPoint;
	public int xClickedOn, zClickedOn;

	public BlockScript theBlockScript;

	public override void AddStates () {
		AddState<NoTouchState> ();
		AddState<FloorOrObjectState> ();
		AddState<TouchObjectState> ();
		AddState<TouchFloorState> ();
		AddState<ReleaseTouchObjectState> ();
		AddState<ReleaseTouchFloorState> ();

		SetInitialState<NoTouchState>();
	}

	public float GetTimeToTouchHoldDefaultValue()
    {
		return timeToTouchHoldDefaultValue;
    }

	GameObject _playerGameObject;

	public void Awake(){
		// Requires an object named "Tilemap"; the Player object may be absent, leaving
		// playerScript null.
		tilemap = GameObject.Find("Tilemap").GetComponent<Tilemap>();
		_playerGameObject = GameObject.Find("Player");
		if(_playerGameObject != null)
        {
			playerScript = _playerGameObject.GetComponent<PlayerScript>();
		}
	}

	/// <summary>
	/// Clears both references before searching, so a missing Player leaves null rather than an old
	/// reference.
	/// </summary>
	public void InitializeStateMachine(){
        playerScript = null;
        _playerGameObject = null;
		_playerGameObject = GameObject.Find("Player");
		if (_playerGameObject != null)
		{
			playerScript = _playerGameObject.GetComponent<PlayerScript>();
		}

	}

	/// <summary>
	/// Calculates which square was hit based on collider and supplied out parameters for the co-ordinate position in the custom tilemap.
	/// </summary>
	/// <param name="hit">Hit.</param>
	/// <param name="xPositionInGrid">X position in grid.</param>
	/// <param name="zPositionInGrid">Z position in grid.</param>
	public void CalculateWhichSquareIsHit(RaycastHit hit, out int xPositionInGrid, out int zPositionInGrid){
		// The +4 offset maps world position to grid index. For example, x = 0.5 gives 4, and x =
		// -0.2 floors to -1, giving 3.
		xPositionInGrid = (Mathf.FloorToInt(hit.point.x) + 4);
		zPositionInGrid = (Mathf.FloorToInt(hit.point.z) + 4);
	}

	public void CalculateWhichSquareIsHit(Vector3 pointInScreen, out int xPositionInGrid, out int zPositionInGrid) {

		// Screen y is flipped against the camera's pixel height before conversion. The point is
		// then taken on the near clip plane, not where a ray meets the board.
		Vector3 flippedScreenPoint = new Vector3(pointInScreen.x, Camera.main.pixelHeight - pointInScreen.y, Camera.main.nearClipPlane);
		xPositionInGrid = (Mathf.FloorToInt(Camera.main.ScreenToWorldPoint(flippedScreenPoint).x) + 4);
		zPositionInGrid = (Mathf.FloorToInt(Camera.main.ScreenToWorldPoint(flippedScreenPoint).z) + 4);
	}

	public BlockScript IdentifyBlockScriptThatWasClickedOn(Vector3 pointInScreen){

			CalculateWhichSquareIsHit(pointInScreen, out xClickedOn, out zClickedOn);

			// Out-of-range cells give null. Otherwise the play block wins over the floor block.
			if(tilemap.WithinRangeOfTileMapArray(xClickedOn, zClickedOn))
			{ 
				// Check which object is highest and will perform an action on it depending on the situation
				// That way if a floor & playblock are both there, the playblock will always perform action (i.e. pulling or pushing) rather than the floor.
				// Note, from here on out, to determine whether you move the block up/down/left/right, need to take account of greater blocks
				return (tilemap.GetPlayGrid()[xClickedOn,zClickedOn] == null) ? tilemap.GetFloorGrid()[xClickedOn, zClickedOn] : tilemap.GetPlayGrid()[xClickedOn, zClickedOn];
			}
		
		return null;
	}

	public BlockScript IdentifyBlockScriptThatWasClickedOn(string layerName){

		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

		RaycastHit hit;

		int layer = LayerMask.NameToLayer(layerName);
		// NameToLayer returns -1 for an unknown name, and -1 used as a mask hits every layer.
		int layerMask = layer >= 0 ? 1 << layer : layer;

		// Hits farther than 100 units are ignored.
		if(Physics.Raycast(ray, out hit, 100F, layerMask)){

			CalculateWhichSquareIsHit (hit, out xClickedOn, out zClickedOn);

			if(tilemap.WithinRangeOfTileMapArray(xClickedOn, zClickedOn))
			{ 
				// Check which object is highest and will perform an action on it depending on the situation
				// That way if a floor & playblock are both there, the playblock will always perform action (i.e. pulling or pushing) rather than the floor.
				// Note, from here on out, to determine whether you move the block up/down/left/right, need to take account of greater blocks
				return (tilemap.GetPlayGrid()[xClickedOn,zClickedOn] == null) ? tilemap.GetFloorGrid()[xClickedOn, zClickedOn] : tilemap.GetPlayGrid()[xClickedOn, zClickedOn];
			}
		}
		return null;
	}

	/// <summary>
	/// The int is used directly as a layer mask, not a layer index; pass 1 &lt;&lt; index.
	/// </summary>
	public BlockScript IdentifyBlockScriptThatWasClickedOn(int layerMask){

		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

		RaycastHit hit;

		if(Physics.Raycast(ray, out hit, 100F, layerMask)){

			CalculateWhichSquareIsHit (hit, out xClickedOn, out zClickedOn);

			if(tilemap.WithinRangeOfTileMapArray(xClickedOn, zClickedOn))
			{ 
				// Check which object is highest and will perform an action on it depending on the situation
				// That way if a floor & playblock are both there, the playblock will always perform action (i.e. pulling or pushing) rather than the floor.
				// Note, from here on out, to determine whether you move the block up/down/left/right, need to take account of greater blocks
				return (tilemap.GetPlayGrid()[xClickedOn,zClickedOn] == null) ? tilemap.GetFloorGrid()[xClickedOn, zClickedOn] : tilemap.GetPlayGrid()[xClickedOn, zClickedOn];
			}
		}
		return null;
	}


}

/// <summary>
/// Gives states typed access to their machine. The cast assumes the machine is a
/// ControlsStateMachineScript.
/// </summary>
public class ControlsStateMachineState : State {

	public ControlsStateMachineScript controlsStateMachineScript {
		get {
			return (ControlsStateMachineScript)machine;
		}
	}
}
