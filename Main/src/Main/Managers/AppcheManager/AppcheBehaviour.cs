/*
 * Base MonoBehaviour with an empty onBackPress hook that subclasses may override.
 */
using UnityEngine;

namespace Main.Managers.AppcheManager
{
    public class AppcheBehaviour : MonoBehaviour
    {
        public virtual void onBackPress()
        {
        }
    }
}
