/*
 * Types into the drawer's own search box and checks the outcomes. Found kinds appear as count
 * entries that open their list, a lone contact match goes straight to its card, and an empty
 * search shows a toast.
 */
using Xunit;

namespace TalriTix.Tests
{
    // Job 3: the drawer's search over projects, companies and contacts.
    public class DrawerSearchTests : DeviceTest
    {
        [Fact]
        public void WhatTheSearchFindsOpensItsListAndALoneContactOpensAtOnce()
        {
            LogIn();
            Do("tap linearLayoutMasterLeftButtons.0", "type searchViewMenu Riverside\\n");
            Assert.Contains("Projects found: 1", Screen);

            // The count entry is a row of lstMenu picked by its text, and the "== " prefix marks
            // which activity is now showing.
            Pick("lstMenu", "Projects found");
            Assert.Contains("== BidProjectsListActivity ", Screen);
            Assert.Contains("Riverside Medical Office Building", Screen);

            // A search with a single contact result skips the list and opens ContactInfoActivity
            // directly.
            Do("tap linearLayoutMasterLeftButtons.0", "type searchViewMenu Maria\\n");
            Assert.Contains("== ContactInfoActivity ", Screen);
            Assert.Contains("textViewContactNameHeader (TextView): Maria Lopez", Screen);
        }

        [Fact]
        public void ASearchThatFindsNothingSaysSo()
        {
            LogIn();

            Do("tap linearLayoutMasterLeftButtons.0", "type searchViewMenu zzzz\\n");

            // No match leaves the drawer with a toast instead of opening a list.
            Assert.Contains("toast: No results found.", Screen);
        }
    }
}
