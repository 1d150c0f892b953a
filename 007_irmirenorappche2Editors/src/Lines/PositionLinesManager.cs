using ir.mirenor.appche2.Main.Components;
using ir.mirenor.appche2.Main.Managers.AppcheManager;
using SimpleJSON;
using TMPro;
using UnityEngine;

namespace ir.mirenor.appche2.Editors.Lines
{
    /// <summary>
    /// PositionLinesManager has no members.
    /// </summary>
    public class PositionLinesManager
    {
    }
}
