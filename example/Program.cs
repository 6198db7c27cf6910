/*
 * Runs a short demo of the DotNetUtil facade and prints each result to the console. It builds a
 * configuration, saves it to the temp folder, reloads it and reads a setting back. It then
 * interpolates on points of y = x*x and sends a string through the Caesar cipher and back.
 */
using System;
using System.IO;
using Belnelia.SupplyChain.DotNet.Util;

namespace Example
{
    /// <summary>
    /// Does a host's part: creates the facade and uses a few of its jobs.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            DotNetUtil util = new DotNetUtil();

            string file = Path.Combine(Path.GetTempPath(), "example-configuration.xml");
            // The root element is named when the configuration is created, and the settings that
            // follow go under it.
            util.CreateConfiguration("Plant");
            util.SetConfigureSetting("Unit", "bbl");
            util.SetConfigureSettingInt("Periods", 12);
            util.SaveConfigureFile(file);
            util.LoadConfigureFile(file);
            // Periods is read after LoadConfigureFile, so the printed value is the one that came
            // back from the saved file.
            Console.WriteLine("Configuration " + file + ": Periods = " + util.GetConfigureSetting("Periods")
                + ", " + util.GetCategorySettingCount("Settings") + " settings");

            double[] x = { 0, 1, 2, 3, 4 };
            double[] y = { 0, 1, 4, 9, 16 };
            // Interpolate fills these two through ref.
            double dY = 0, slope = 0;
            int result = util.Interpolate(ref x, ref y, x.Length, 2.5, ref dY, ref slope);
            // The int result is cast back to InterpolationResult so that its name prints; the
            // tests expect NoError here, with y = 6.25 and slope 5.
            Console.WriteLine("On y = x*x at x = 2.5: y = " + dY + ", slope = " + slope + " (" + (InterpolationResult)result + ")");

            string cipher = util.CaesarCipher12Net("Refinery 42", true);
            Console.WriteLine("Caesar cipher of 'Refinery 42': " + cipher + ", back: " + util.CaesarCipher12Net(cipher, false));
        }
    }
}
