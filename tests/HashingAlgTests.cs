using MSS60_Binary_Modification_Tool;
using Xunit;

namespace MSS60MagicTool.Tests
{
    /// <summary>
    /// The licence request decoding that the licence maintenance window rests on.
    /// </summary>
    public class HashingAlgTests
    {
        /// <summary>
        /// A request made independently with openssl (AES-256-CBC, key SHA-256 of "") decrypts, and splitting it on '/'
        /// as the window does gives the licence type at [2] and the binary version at [4].
        /// </summary>
        [Fact]
        public void DecryptRijndael_ReadsTheLicenceRequest()
        {
            string request = HashingAlg.DecryptRijndael("Dx4tPEtaaXiHlqW0w9Lh8DDAz9GX5BshrM0RE9ED75BbkmUeAP0sZCbkEFoVaRc6zGc8KnI+soff2wTmfCQ6fA==", "");
            string[] fields = request.Split('/');

            Assert.Equal("ID-7F3A/Request/MultiVer/2026-12-13/1CA0S", request);
            Assert.Equal("MultiVer", fields[2]);
            Assert.Equal("1CA0S", fields[4]);
        }
    }
}
