/*
 * Declares GameObjectManager, a class whose only member is an empty public constructor.
 */
using UnityEngine;

namespace ir.mirenor.appche2.Editors.Options
{
    public class GameObjectManager
    {
    
        public GameObjectManager(){}
    }
}
