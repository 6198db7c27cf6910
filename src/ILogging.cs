namespace Belnelia.SupplyChain.DotNet.Util
{
    /// <summary>
    /// Logger handed out by LoggingFactory.CreateLogger
    /// </summary>
    public interface ILogging
    {
        void FileMaintenance(string pathFilename, int maxSize);
        void DeleteFile(string filename);
        void LogMsg(string msg);
        string OutputToFile(string msg);
    }
}
