/*
 * Marker subclass of UIButton that adds no behaviour of its own.
 */
using UnityEngine;

namespace BrivaRix.UI
{
    public class PreviewLevelButton : UIButton
    {
    }
}
