/*
 * Checks UserDA calls against seeded data: notifications listed newest key first, with the read
 * flag saved when one is fetched, the global search's three result lists, and the user list.
 */
using System.Linq;
using TalriTix.Core;
using Xunit;

namespace TalriTix.Tests
{
    public class UserTests : ApiTest
    {
        [Fact]
        public void NotificationsAreListedAndReadingOneStoresTheReadFlag()
        {
            // Notification keys come in descending order.
            Assert.Equal(new[] { 4, 3, 2, 1 }, UserDA.GetUserNotifications().ResponseObject.Select(n => n.NotificationKey));

            // The second argument sets the read flag, which the fetch stores and then returns.
            Assert.True(UserDA.GetUserNotificationByKey("1", "True").ResponseObject.IsRead);
            Assert.False(UserDA.GetUserNotificationByKey("2", "False").ResponseObject.IsRead);
            // After the two calls, notification 1 is the only read, non-system notification, so
            // the stored flags persisted.
            Assert.Equal(new[] { 1 }, UserDA.GetUserNotifications().ResponseObject.Where(n => n.IsRead && !n.IsSystem).Select(n => n.NotificationKey));
        }

        [Fact]
        public void GlobalSearchFindsProjectsLocationsAndContacts()
        {
            // One query returns three lists: projects in ResponseObject1, locations in
            // ResponseObject2 and contacts in ResponseObject3. The query matches part of a name in
            // any case, as the contact results show.
            Response<System.Collections.Generic.List<BidProject>, System.Collections.Generic.List<LocationForList>, System.Collections.Generic.List<Contact>> found = UserDA.GetGlobalSearch("ra");

            Assert.Equal(new[] { "Harbor View Parking Garage" }, found.ResponseObject1.Select(p => p.title));
            Assert.Equal(new[] { "31", "32" }, found.ResponseObject2.Select(l => l.locationKey));
            Assert.Equal(new[] { "Raj", "Laura" }, found.ResponseObject3.Select(c => c.firstName));
        }

        [Fact]
        public void TheUsersAreListedByName()
        {
            Assert.Equal(new[] { "Dana Whitfield", "Sam Ortiz" }, UserDA.GetUsers().ResponseObject.Select(u => u.FullName));
        }
    }
}
