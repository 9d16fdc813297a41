/*
 * UIButton subclass with no added members; all behaviour is inherited.
 */
using UnityEngine;

namespace BrivaRix.UI
{
    public class SaveLevelButton : UIButton
    {
    }
}
