using UnityEngine;
using UnityEngine.EventSystems;

namespace BrivaRix.Utilities
{
	
	public class EditorTileInfo : MonoBehaviour, IPointerUpHandler {

		public int xPosition;
		public int yPosition;
		public int zPosition;
		public LevelBuilder builder;

		public Vector3 TilePosition {

			get {
				// Grid coordinates are ints, so the returned vector always holds whole numbers,
				// unlike the tile's world position.
				return new Vector3(this.xPosition, this.yPosition, this.zPosition);
			}
		}

		/// <summary>
		/// Fires on release, not press; builder must be assigned beforehand or this throws.
		/// </summary>
		public void OnPointerUp(PointerEventData data) {

			// World position is passed alongside grid coordinates so the builder needn't convert
			// between them.
			Vector3 point = this.transform.position;
			this.builder.OnGridTileSelected(this.TilePosition, point);
		}
	}

	/// <summary>
	/// Serializable so colour entries can be edited in the Inspector.
	/// </summary>
	[System.Serializable]
	public class GridColour {

		public int Id;
		public Color gridColour;

	}

	public class GridInfo {

		public GameObject tileObject;
		public AssetType category;              //enviroment, object, or tile
		public AssetType subCategory;           //for objects - obstacle, collectable, pickup
		public Vector3 dimension;               //x width, y height, z depth
		public Vector3 virtualPosition;         //position compared to 0,0,0 - in 3D grid coordinates instead of worldspace
		public bool isChild;
		public int linkIdentifier;
		public Color linkColour;
		public int colourIdentifier;
		public bool isLinked;
		public string prefabIdentifier;
		public int currentOrientation;
	}
}
