using ir.mirenor.appche2.Main.Managers.AppcheManager;
using RTLTMPro;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ir.mirenor.appche2.Editors.Header
{
    /// <summary>
    /// HeaderManager has no members.
    /// </summary>
    public class HeaderManager
    {
    }
}
