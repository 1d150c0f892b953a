/*
 * Declares TransformManager, a class whose only member is an empty public constructor.
 */
using UnityEngine;

namespace ir.mirenor.appche2.Editors.Options
{
    public class TransformManager
    {
    
        public TransformManager(){}
    }
}
