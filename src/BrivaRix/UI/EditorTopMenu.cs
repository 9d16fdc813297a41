/*
 * Adds nothing to UIBase; all of its behaviour comes from the base class.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BrivaRix.UI
{
    public class EditorTopMenu : UIBase
    {
    }
}
