/*
 * Custom level list. PopulateList shows the panel, destroys the earlier rows and clones
 * itemTemplate once per LevelConfiguration under listParent. Each clone's LevelItem receives the
 * id, name, device id, creation date, the loader and this panel. The template is active only while
 * cloning.
 */
using BrivaRix.Core;
using BrivaRix.Core.Level;
using System.Collections.Generic;
using UnityEngine;

namespace BrivaRix.UI
{
    public class UILevelPanel : UIBase
    {
        public GameObject itemTemplate, viewportTemplate;
        public RectTransform listParent;
        public CustomLevelLoader loader;
        public UIPromptPanel promptPanel;

        /// <summary>
        /// Rows created by PopulateList; Clear destroys them at the start of the next populate.
        /// </summary>
        List<GameObject> _itemList = new List<GameObject>();

        protected override void Start()
        {
            Initialise();
        }

        /// <summary>
        /// Hides only the template; rows already created stay visible.
        /// </summary>
        public void HideList()
        {
            itemTemplate.SetActive(false);
        }

        public void PopulateList(List<LevelConfiguration> levelList)
        {
            Show();
            Clear();
            itemTemplate.SetActive(true);

            // A null list leaves the panel shown with no rows.
            if (levelList != null)
            {
                foreach (LevelConfiguration item in levelList)
                {
                    GameObject itemObject = Instantiate(itemTemplate);
                    itemObject.transform.SetParent(listParent);

                    // SetParent keeps the world position. z, scale and rotation are therefore
                    // reset so the clone sits flat in the list at unit size.
                    RectTransform rTransform = itemObject.GetComponent<RectTransform>();
                    rTransform.localPosition = new Vector3(rTransform.localPosition.x, rTransform.localPosition.y, 0);
                    rTransform.localScale = new Vector3(1f, 1f, 1f);
                    rTransform.localEulerAngles = Vector3.zero;

                    // createdTimestamp is read as seconds since the Unix epoch in UTC and shown in
                    // local time; for example, 86400 is one day after the epoch.
                    System.DateTime dtDateTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
                    dtDateTime = dtDateTime.AddSeconds(item.createdTimestamp).ToLocalTime();
                    LevelItem levelItemScript = itemObject.GetComponent<LevelItem>();
                    levelItemScript.PopulateData(
                        item.levelId,
                        item.levelName,
                        item.deviceId,
                        (!string.IsNullOrEmpty(item.createdTimestamp.ToString())) ? dtDateTime.ToShortDateString() : "Not found",
                        loader, this);

                    _itemList.Add(itemObject);
                }
            }
            itemTemplate.SetActive(false);
            viewportTemplate.SetActive(false);
            viewportTemplate.SetActive(true);

        }

        void Clear()
        {
            foreach (GameObject item in _itemList)
            {
                Destroy(item);
            }
            _itemList.Clear();
        }
    }
}
