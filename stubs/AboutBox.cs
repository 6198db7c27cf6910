// Stand-in for the COM About box that AtAboutBox casts to. The About box is a host component activated
// through COM, which Mono cannot do; this declares only the members AtAboutBox sets and calls.
namespace ASPENABOUTBOXLib
{
    public interface AspenAboutBox
    {
        string AppName { get; set; }
        string AppVersion { get; set; }
        string ExternalVersion { get; set; }
        string BeginCopyDate { get; set; }
        string EndCopyDate { get; set; }
        string Legal { get; set; }
        void Show();
    }
}
