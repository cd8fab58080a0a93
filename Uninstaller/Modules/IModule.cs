/*
 * Extends the serializable contract with IsUninstallAllowed and an Uninstall taking a silent flag
 * and folder paths, returning warnings.
 */
namespace Uninstaller.Modules
{
    public interface IModule : Common.ISerializable
    {
        void IsUninstallAllowed();

        void Uninstall(
            bool silent,
            string expressBin,
            string expressDb,
            string captureBin,
            string totalAgilityBin,
            out string[] warnings);
    }
}
