/*
 * Loads a compiled app DLL at the given path as an Assembly through FilesManager.readSrc.
 */
using System.Reflection;

namespace Main.Managers.AppcheManager
{
    public class CompilerManager
    {
        public static Assembly assignScript(string dllAppPath)
        {
            return FilesManager.readSrc(dllAppPath);
        }
    }
}
