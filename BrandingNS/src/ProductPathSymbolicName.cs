/*
 * Names product paths symbolically. Underscores separate path segments, the first segment picks
 * the base folder, and DOT stands for the period in a file name.
 */
namespace BrandingNS
{
    public enum ProductPathSymbolicName
    {
        DATADIR,
        DATADIR_Config,
        DATADIR_Config_Files_Default,
        DATADIR_DebugLogs,
        DATADIR_General,
        DATADIR_General_scanningParametersDOTxml,
        DATADIR_licenseDOTtxt,
        DATADIR_proxyDOTtxt,
        DATADIR_RemoteLogs,
        DATADIR_Storage,
        INSTALLDIR,
        INSTALLDIR_dataDOTbin,
        INSTALLDIRINPROGRAMFILES
    };
}
