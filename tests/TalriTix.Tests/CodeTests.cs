/*
 * Checks the code catalogue that CodeDA reads from the TalriTixApi server, with each test logged
 * in by ApiTest. It checks the catalogue's size and its Dictionary keyed "09", then how each
 * GetSetOptions value combines the code keys of project 61 with those of location 31 or 33.
 */
using System.Linq;
using TalriTix.Core;
using Xunit;
using GetSet = TalriTix.Core.Response.GetSetOptions;

namespace TalriTix.Tests
{
    public class CodeTests : ApiTest
    {
        [Fact]
        public void TheCatalogueComesIndexedByTheFirstTwoCharactersOfTheCode()
        {
            Response<System.Collections.Generic.List<Code>, Code> codes = CodeDA.GetCodes(null, null, GetSet.Nothing);

            Assert.Equal(10, codes.ResponseObject.Count);
            Assert.Equal(new[] { "09 29 00", "09 91 00" }, codes.Dictionary["09"].Select(c => c.code));
        }

        [Theory]
        [InlineData("61", null, GetSet.Nothing, "11 12 13 17 20")]
        [InlineData(null, "31", GetSet.Nothing, "11 12")]
        [InlineData(null, "33", GetSet.Complement, "11 12 14 15 17 18 19 20")]
        [InlineData("61", "31", GetSet.Intersection, "11 12")]
        [InlineData("61", "31", GetSet.MinusPL, "13 17 20")]
        [InlineData("61", "33", GetSet.MinusLP, "16")]
        public void GetSetCombinesTheCodesOfTheProjectAndTheLocation(string projectKey, string locationKey, GetSet getSet, string expected)
        {
            // The keys are joined in the order they come back, so each row also fixes their order.
            // By these rows location 33 holds 13 and 16, so location 33 minus project 61 leaves
            // only 16.
            Assert.Equal(expected, string.Join(" ", CodeDA.GetCodes(projectKey, locationKey, getSet).ResponseObject.Select(c => c.codeKey)));
        }
    }
}
