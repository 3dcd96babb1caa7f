/*
 * Reports the installed Nexus version and the path of its PKCS#11 library.
 */
using System;

namespace RalnoBex.NexusCheck
{
    public interface INexusInstallationFinder
    {
        Version GetInstalledVersion();
        string GetPkcs11DllPath();
    }
}
