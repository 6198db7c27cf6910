using Xunit;

namespace Belnelia.SupplyChain.DotNet.Util.Tests
{
    /// <summary>
    /// Checks both string ciphers of DotNetUtil by round trip: the fixed twelve-place shift, and
    /// keyed encryption that restores the text only under the key that made it.
    /// </summary>
    public class CipherTests
    {
        [Fact]
        public void CaesarShiftsLettersAndDigitsByTwelve()
        {
            DotNetUtil util = new DotNetUtil();
            string encrypted = util.CaesarCipher12Net("Hello, World 789!", true);
            // H (7) + 12 = T (19), o (14) + 12 wraps to a (0), digit 7 + 12 = 19 gives 9 and 8
            // gives 0; the comma, space and "!" stay.
            Assert.Equal("Tqxxa, Iadxp 901!", encrypted);
            Assert.Equal("Hello, World 789!", util.CaesarCipher12Net(encrypted, false));
        }

        [Fact]
        public void EncryptedTextComesBackOnlyUnderItsKey()
        {
            DotNetUtil util = new DotNetUtil();
            string encrypted = util.EcryptString("user=planner;pwd=s3cret", "first key");
            // Base64 of whole TripleDES blocks
            Assert.Equal(0, System.Convert.FromBase64String(encrypted).Length % 8);
            Assert.Equal("user=planner;pwd=s3cret", util.DcryptString(encrypted, "first key"));
            // Only a difference from the plain text is required under the wrong key.
            Assert.NotEqual("user=planner;pwd=s3cret", util.DcryptString(encrypted, "other key"));
        }
    }
}
