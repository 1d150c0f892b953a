/*
 * Declares HeaderManager as an empty class with no members or behaviour.
 */
using Main.Managers.AppcheManager;
using RTLTMPro;
using TMPro;
using UnityEngine;

namespace ir.mirenor.appche2.Editors.Header
{
    public class HeaderManager
    {
    }
}
