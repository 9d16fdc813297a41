/*
 * Button for one tile in the asset list. TileUIList calls PopulateData for each tile; it sets the
 * label, fits the icon's aspect ratio into the image rect, stores the tile data and the
 * LevelBuilder, and registers the click handler. A click hands the stored prefab, categories,
 * dimension and child data to LevelBuilder.OnTileSelected and hides the list.
 */
using UnityEngine;
using UnityEngine.UI;
using BrivaRix.Utilities;

namespace BrivaRix.UI
{
    public class TileButtonBehavior : UIButton
    {
        /// <summary>
        /// Tile data copied by PopulateData and passed unchanged to the builder on click.
        /// </summary>
        GameObject _targetPrefab;
        Vector3 _dimension;
        int _categoryIndex, _subCategoryIndex;
        LevelBuilder _builder;

        GameObject _childPrefab;
        int _childCategory;

        public Text buttonText;
        public Image buttonImage;
        public TileUIList tileList;
        public UINotificationBubble notificationBubble;

        public void PopulateData(string itemName, Sprite icon, GameObject targetPrefab, Vector3 dimension, int category, int subCategory, LevelBuilder builder,
            GameObject childPrefab = null, int childCategory = 0)
        {
            buttonText.text = itemName;

            // Shrinks the shorter side so the icon keeps its aspect ratio inside the existing
            // rect. For example, a 200x100 sprite in a 100x100 rect gives ratio 0.5 and a 100x50
            // rect; a square sprite gives ratio 1 and leaves the rect unchanged.
            Vector2 spriteDimension = new Vector2(icon.rect.width, icon.rect.height);
            if (spriteDimension.x > spriteDimension.y)
            {
                float ratio = spriteDimension.y / spriteDimension.x;
                buttonImage.rectTransform.sizeDelta = new Vector2(buttonImage.rectTransform.sizeDelta.x, buttonImage.rectTransform.sizeDelta.y * ratio);
            }
            else
            {
                float ratio = spriteDimension.x / spriteDimension.y;
                buttonImage.rectTransform.sizeDelta = new Vector2(buttonImage.rectTransform.sizeDelta.x * ratio, buttonImage.rectTransform.sizeDelta.y);
            }
            buttonImage.sprite = icon;
            _targetPrefab = targetPrefab;
            _dimension = dimension;
            _categoryIndex = category;
            _subCategoryIndex = subCategory;
            _builder = builder;
            _childPrefab = childPrefab;
            _childCategory = childCategory;
            
            // The ground end goal (the train) gets special handling: it is disabled once the builder
            // reports a goal, and ignored on click while no ground is available.
            if (_categoryIndex == (int)AssetType.GROUND && _subCategoryIndex == (int)AssetType.ENDGOAL)
            {
                if (_builder.IsGoalFound())
                {
                    InteractableToggle(false);
                }
                else
                {
                    InteractableToggle(true);
                }
            }

            // TileUIList instantiates new buttons on every refresh, so each button gets this
            // listener from a single PopulateData call.
            AddClickEvent(OnButtonClicked);
        }

        void OnButtonClicked()
        {
            if (_categoryIndex == (int)AssetType.GROUND && _subCategoryIndex == (int)AssetType.ENDGOAL && !_builder.IsGroundAvailable())
            {
                //train may not be present since we don't have ground piece laid yet
                return;
            }

            // A tile without a prefab does nothing on click and leaves the list open.
            if (_targetPrefab != null)
            {
                _builder.OnTileSelected(_targetPrefab, _categoryIndex, _subCategoryIndex, _dimension, _childPrefab, _childCategory);
                tileList.Hide();
            }
        }
    }
}
