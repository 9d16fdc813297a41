/*
 * Asset picker list. RefreshList destroys the previous buttons and instantiates buttonPrefab under
 * uiParent once for each TileProperties entry whose category matches. ShowAssetList, called by
 * TabUI, either switches category or toggles visibility. Notifications are held per category as a
 * dictionary keyed by item name. UpdateNotification adds a category and shows a "!" bubble on
 * matching tabs; DismissNotification clears everything, or removes named items and drops
 * categories left empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using BrivaRix.Utilities;
using System.Linq;

namespace BrivaRix.UI {
    public class TileUIList : UIBase
    {
        /// <summary>
        /// Full tile catalogue; RefreshList filters it by category and keeps the array order.
        /// </summary>
        [SerializeField]
        public TileProperties[] tileInfos;
        /// <summary>
        /// Used as the grid's top padding, truncated to an int, and as both horizontal and vertical
        /// spacing.
        /// </summary>
        public float buttonPadding = 5f;
        public RectTransform uiParent;
        public GameObject buttonPrefab;
        public GridLayoutGroup layoutScript;
        public LevelBuilder builder;
        public List<TabUI> tabs;

        List<GameObject> _buttonList = new List<GameObject>();
        /// <summary>
        /// Categories with pending notifications; a category stays listed until its inner
        /// dictionary becomes empty.
        /// </summary>
        Dictionary<AssetType, Dictionary<string, int>> _notificationList = new Dictionary<AssetType, Dictionary<string, int>>();
        /// <summary>
        /// Starts at 0, so the first ShowAssetList for category index 0 takes the toggle branch
        /// rather than the switch branch.
        /// </summary>
        int _lastKnownCategoryIndex;

        protected override void Awake()
        {
            base.Awake();
        }

        protected override void Start()
        {
            base.Start();
            Initialise();
        }

        /// <summary>
        /// Builds the GROUND list so it is ready, then hides the panel.
        /// </summary>
        public override void Initialise()
        {
            RefreshList(AssetType.GROUND);
            Hide();
        }

        /// <summary>
        /// All bubbles are hidden first, then shown again for every listed category. A category
        /// that is already listed keeps its old dictionary, and the items argument is ignored.
        /// </summary>
        public void UpdateNotification(AssetType category, Dictionary<string, int> items = null)
        {
            foreach (TabUI tab in tabs)
            {
                tab.notificationBubble.DismissNotification();
            }

            if (!_notificationList.ContainsKey(category))
            {
                if (items == null)
                    items = new Dictionary<string, int>();

                _notificationList.Add(category, items);   
            }

            foreach (KeyValuePair<AssetType, Dictionary<string, int>> kvp in _notificationList)
            {
                IEnumerable<TabUI> result = tabs.Where(t => t.category == kvp.Key);
                // A category matched by no tab, or by several tabs, gets no bubble.
                if (result.Count() == 1)
                {
                    result.First().notificationBubble.ShowNotication("!");
                }
            }
        }

        /// <summary>
        /// With null, all notification data is forgotten and every bubble hides. With items, only
        /// matching names are removed from each category, and the bubbles stay as they are until
        /// UpdateNotification runs again.
        /// </summary>
        public void DismissNotification(Dictionary<string, int> items = null)
        {
            if (items == null)
            {
                _notificationList.Clear();

                foreach (TabUI tab in tabs)
                {
                    tab.notificationBubble.DismissNotification();
                }
            }
            else
            {
                // Only the inner dictionaries change inside this loop. Empty categories are
                // removed afterwards through removeKeys, because removing from the outer
                // dictionary while enumerating it would throw.
                foreach (KeyValuePair<AssetType, Dictionary<string, int>> kvp in _notificationList)
                {
                    foreach (KeyValuePair<string, int> item in items)
                    {
                        IEnumerable<KeyValuePair<string, int>> result = kvp.Value.Where(t => t.Key.Equals(item.Key));
                        if (result.Count() > 0)
                        {
                            kvp.Value.Remove(item.Key);
                        }
                    }
                }

                var removeKeys = _notificationList.Where(pair => pair.Value.Count == 0).Select(pair => pair.Key).ToList();
                foreach (var key in removeKeys)
                    _notificationList.Remove(key);
            }
        }

        /// <summary>
        /// For example, with category 2 last shown, clicking tab 2 hides the open list. Clicking it
        /// again shows and rebuilds the list, and clicking tab 3 shows and rebuilds category 3.
        /// </summary>
        public void ShowAssetList(int assetCategoryIndex)
        {
            if (_lastKnownCategoryIndex != assetCategoryIndex)
            {
                _lastKnownCategoryIndex = assetCategoryIndex;
                Show();
                RefreshList((AssetType)assetCategoryIndex);
            }
            else
            {
                if (!this.gameObject.activeInHierarchy)
                {
                    Show();
                    RefreshList((AssetType)assetCategoryIndex);
                }
                else
                {
                    Hide();
                }
            }
        }

        /// <summary>
        /// buttonPrefab is enabled only while cloning so each clone starts active, then disabled
        /// again so the template stays hidden. onComplete runs after every button exists.
        /// </summary>
        void RefreshList(AssetType category, UnityAction onComplete = null)
        {
            ResetList();
            if (buttonPrefab != null)
                buttonPrefab.SetActive(true);

            Dictionary<string, int> itemList = null;
            if (_notificationList != null)
            {
                if (_notificationList.ContainsKey(category))
                {
                    itemList = _notificationList[category];
                }
            }

            layoutScript.padding.top = (int)buttonPadding;
            layoutScript.spacing = new Vector2(buttonPadding, buttonPadding);
            IEnumerable<TileProperties> targetItemList = tileInfos.Where(t => t.category == category);
            if (targetItemList != null && targetItemList.Count() > 0)
            {
                foreach (TileProperties itemProp in targetItemList)
                {
                    GameObject tempObject = Instantiate(buttonPrefab, Vector3.zero, Quaternion.identity);
                    // SetParent keeps the world position. Local z, scale and rotation are
                    // therefore reset so the clone sits flat and at unit size in the grid.
                    tempObject.transform.SetParent(uiParent);
                    RectTransform rTransform = tempObject.GetComponent<RectTransform>();
                    rTransform.localPosition = new Vector3(rTransform.localPosition.x, rTransform.localPosition.y, 0);
                    rTransform.localScale = new Vector3(1f, 1f, 1f);
                    rTransform.localEulerAngles = Vector3.zero;

                    TileButtonBehavior script = tempObject.GetComponent<TileButtonBehavior>();
                    script.PopulateData(itemProp.buttonText, itemProp.icon, itemProp.targetPrefab, itemProp.dimension,
                        (int)itemProp.category, (int)itemProp.subCategory, builder, itemProp.childPrefab, (int)itemProp.childCategory);

                    // Every new button starts with its own bubble hidden.
                    script.notificationBubble.DismissNotification();
                    _buttonList.Add(tempObject);
                }
            }

            if (buttonPrefab != null)
                buttonPrefab.SetActive(false);

            if (onComplete != null)
                onComplete();
        }

        /// <summary>
        /// Destroy takes effect at the end of the frame. Clearing the list at once lets the refresh
        /// track only the new buttons.
        /// </summary>
        void ResetList()
        {
            if (_buttonList.Count > 0)
            {
                foreach (GameObject obj in _buttonList)
                {
                    Destroy(obj);
                }
                _buttonList.Clear();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
