using System.Collections.Generic;
using System.Data;
using Xunit;

namespace Belnelia.SupplyChain.DotNet.Util.Tests
{
    /// <summary>
    /// Checks that JoinDataTable renames the destination table and fills the listed source columns
    /// into destination rows whose key matches.
    /// </summary>
    public class DtJoinHelperTests
    {
        [Fact]
        public void DestinationGainsTheSourceColumnOnMatchingKeys()
        {
            DataTable prices = new DataTable("Prices");
            prices.Columns.Add("Crude", typeof(string));
            prices.Columns.Add("Price", typeof(double));
            prices.Rows.Add("Brent", 80.5);
            prices.Rows.Add("WTI", 76.0);

            DataTable tanks = new DataTable("Tanks");
            tanks.Columns.Add("Tank", typeof(string));
            tanks.Columns.Add("Crude", typeof(string));
            tanks.Rows.Add("T1", "WTI");
            tanks.Rows.Add("T2", "Urals");

            // Tanks is passed by ref and is changed in place.
            DtJoinHelper.JoinDataTable("Joined", "Crude", new List<string> { "Price" }, prices, ref tanks);

            Assert.Equal("Joined", tanks.TableName);
            // The joined Price column comes first in the row, ahead of Tank and Crude; WTI finds
            // 76.0.
            Assert.Equal(new object[] { 76.0, "T1", "WTI" }, tanks.Rows[0].ItemArray);
            // Urals has no row in Prices, so its Price stays DBNull.
            Assert.Equal(new object[] { System.DBNull.Value, "T2", "Urals" }, tanks.Rows[1].ItemArray);
        }
    }
}
