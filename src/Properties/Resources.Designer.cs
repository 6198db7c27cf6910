using System.Resources;

namespace Belnelia.SupplyChain.DotNet.Util.Properties
{
    /// <summary>
    /// Access to the strings of Resources.resx
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("Belnelia.SupplyChain.DotNet.Util.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }
    }
}
