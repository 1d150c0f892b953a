/*
 * Waits two seconds after the splash starts, then hands over to the next root page. It opens the
 * menu and destroys the splash if write permission is granted or the platform is not Android.
 * Otherwise it opens the permission page and keeps the splash.
 */
namespace ir.mirenor.appche2.Splash {
    using UnityEngine;
    using System.Collections;

    using Main.Managers.PlatformManager;

    public class HideTimer : MonoBehaviour
    {
        void Start()
        {
            StartCoroutine(showNextPage());
        }

        private IEnumerator showNextPage()
        {
            var currentTime = Time.time;
            // Time.time was read on the line above, so timePass is 0 here and the wait lasts the
            // full two seconds.
            var timePass = Time.time - currentTime;
            var maxTime = 2f;

            if (timePass < maxTime)
            {
                yield return new WaitForSeconds(maxTime - timePass);
            }

            if (AndroidManager.hasWritePermission() || Application.platform != RuntimePlatform.Android)
            {
                Main.Managers.AppcheManager.PagesManager.showRootPage("ir.mirenor.appche2.Menu");

                Destroy(gameObject);
            }
            else
            {
                Main.Managers.AppcheManager.PagesManager.showRootPage("ir.mirenor.appche2.Permission");
            }
        }
    }
}
