// Stand-in for the Galapagos platform SDK (Galapagos.GalapagosCommonWrapper): there are no device permissions
// here; files can be written, so the permission counts as granted.
namespace Galapagos
{
    public static class GalapagosCommonWrapper
    {
        public static bool CheckForPermission(string permission)
        {
            return true;
        }

        public static void RequestWritePermission()
        {
        }
    }
}
