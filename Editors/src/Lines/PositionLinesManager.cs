/*
 * Declares PositionLinesManager as an empty class with no members or behaviour.
 */
using Main.Managers.AppcheManager;
using TMPro;
using UnityEngine;

namespace ir.mirenor.appche2.Editors.Lines
{
    public class PositionLinesManager
    {
    }
}
