namespace Belnelia.SupplyChain.DotNet.Util
{
    /// <summary>
    /// Typed settings file handed out by SettingsFactory.CreateSettingsManager
    /// </summary>
    public interface ISettings
    {
        void Save(string commentForFile);
        bool Load();
        int Count { get; }
        object this[string key] { get; set; }
        bool ContainsKey(string key);
        bool ContainsValue(object val);
    }
}
