/*
 * Checks the contact data-access calls directly: a text search with its index by initial, reads by
 * key, a patch and a delete, each against fixed contact keys.
 */
using System.Linq;
using TalriTix.Core;
using Xunit;

namespace TalriTix.Tests
{
    public class ContactTests : ApiTest
    {
        [Fact]
        public void ASearchFindsContactsByNameIndexedByInitial()
        {
            // The search response carries the list and also a Dictionary keyed by initial. One
            // match gives the single key "R".
            Response<System.Collections.Generic.List<Contact>, Contact> found = ContactDA.GetContactsByText("patel");

            Assert.Equal("Raj Patel", found.ResponseObject.Single().GetFullName());
            Assert.Equal(new[] { "R" }, found.Dictionary.Keys);
            // Unlike GetCompanies, GetContacts takes no key, and contact "49" must be among its
            // results.
            Assert.Contains(ContactDA.GetContacts().ResponseObject, c => c.contactKey == "49");
        }

        [Fact]
        public void AContactIsReadWithItsLocation()
        {
            Assert.Equal("Estimator", ContactDA.GetContactByKey("41").ResponseObject.role.name);
            // GetCompanyLocationName gives the company and location in lower case with a trailing
            // space, and the expected string keeps that space.
            Assert.Equal("granite peak concrete (denver) ", ContactDA.GetContactLocation("41").ResponseObject.GetCompanyLocationName());
        }

        [Fact]
        public void APatchChangesTheStoredContact()
        {
            Contact contact = ContactDA.GetContactByKey("43").ResponseObject;
            contact.SetTitle("Senior Estimator");

            // The patch returns the updated contact, and a fresh read confirms the change was
            // stored, not just echoed back.
            Assert.Equal("Senior Estimator", ContactDA.PatchContact(contact).ResponseObject.title);
            Assert.Equal("Senior Estimator", ContactDA.GetContactByKey("43").ResponseObject.title);
        }

        [Fact]
        public void ADeletedContactIsGone()
        {
            // A read after the delete answers ClientError.
            Assert.Equal(StatusCode.Successful, ContactDA.DeleteContact("45").Status);
            Assert.Equal(StatusCode.ClientError, ContactDA.GetContactByKey("45").Status);
        }
    }
}
