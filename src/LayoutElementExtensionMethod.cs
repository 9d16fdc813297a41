using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// Controls Height and Width of layout element
/// </summary>
public static class LayoutElementExtensionMethod
{
    /// <summary>
    /// Preferred sizes only take effect under a layout group or fitter; -1 leaves a value unset.
    /// </summary>
    public static void PreferredHeighAndWidth(this LayoutElement _layoutElement, float _height, float _width)
    {
        _layoutElement.preferredHeight = _height;
        _layoutElement.preferredWidth = _width;
    }
}
