/*
 * Panel with only UIBase show and hide behaviour and no added members.
 */
using UnityEngine;

namespace BrivaRix.UI
{
    public class UIDataLoadingPanel : UIBase
    {
    }
}
