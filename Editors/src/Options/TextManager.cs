/*
 * Declares TextManager, a class whose only member is an empty public constructor.
 */
using TMPro;
using UnityEngine;

namespace ir.mirenor.appche2.Editors.Options
{
    public class TextManager
    {
    
        public TextManager(){}
    }
}
