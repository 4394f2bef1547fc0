/*
 * Calls the invitation endpoints of the web API as static methods. Each method builds a URL from
 * ZALLENEXGlobal.apiUrl plus keys, sends it through WebResponseProvider and lets
 * HandleHttpResponseMessage fill a typed Response. Known failures come back as a status rather
 * than an exception: an AggregateException holding a WebException becomes NetworkError, a
 * JsonException becomes SerializationError, and some list reads turn an empty list into
 * EmptyResponseException status. The batch methods call the single-contact methods once per
 * contact, in list order, and report whether any call failed. Several URLs carry the passport key
 * from User.Instance, so that singleton must hold a key before those calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using TalriTix.Core.Providers;
using TalriTix.Core.ViewModels.Global;

namespace TalriTix.Core
{
    /// <summary>
    /// Every member is static and no fields are shared, so calls do not depend on each other apart
    /// from the batch loops.
    /// </summary>
    public class InvitationDA
    {
        #region Single Request Function

        #region Get

        /// <summary>
        /// Fetches the invitation detail statuses and returns them sorted by name, or with
        /// EmptyResponseException status when the list is empty.
        /// </summary>
        public static Response<List<InvitationStatus>> GetInvitationDetailStatuses()
        {
            var response = new Response<List<InvitationStatus>>();
            try
            {
                // The passport key is URL-encoded so that characters such as + or & in it cannot
                // split the query string.
                HttpResponseMessage responseMessage = WebResponseProvider.Get(
                    string.Format(
                        ZALLENEXGlobal.apiUrl + "invitationDetail/invitationStatus?PassportKey={0}",
                        WebUtility.UrlEncode(User.Instance.passportKey)), null);

                response.HandleHttpResponseMessage(responseMessage, "invitationStatuses");

                // A non-success status from the handler is returned unchanged before the list is
                // touched.
                if (response.Status != StatusCode.Successful) return response;
                if (response.ResponseObject.Count != 0)
                {
                    // OrderBy is stable and ascending, so statuses with equal names keep the order
                    // the server sent.
                    response.ResponseObject = response.ResponseObject.OrderBy(inv => inv.name).ToList();
                }

                else
                    throw new EmptyResponseException();
            }
            catch (AggregateException ae)
            {
                // The predicate returns true for each inner exception, so Handle marks all of them
                // handled and rethrows none. Only a WebException changes the status; any other
                // inner exception leaves whatever status the handler had set.
                ae.Handle(x =>
                {
                    if (x is WebException)
                        response.SetStatus(StatusCode.NetworkError, x.Message);
                    return true;
                });
            }
            catch (JsonException je)
            {
                // A JsonException raised directly, not wrapped in an AggregateException, is mapped
                // here.
                response.SetStatus(StatusCode.SerializationError, je.Message);
            }
            catch (EmptyResponseException ee)
            {
                // The empty case ends here with EmptyResponseException status, while the empty
                // list stays on the response.
                response.SetStatus(StatusCode.EmptyResponseException, ee.Message);
            }
            return response;
        }
        #endregion

        #region Post

        /// <summary>
        /// Creates a note on an invitation and passes projectNotes to the handler, as the other
        /// note calls do.
        /// </summary>
        public static Response<List<ProjectNote>> PostProjectInvitationNote(string invitationKey,
            ProjectNote projectNote)
        {
            var response = new Response<List<ProjectNote>>();
            try
            {
                var builder = new URLBuilder();
                // The invitation key is concatenated without encoding, and no passport key is
                // added, unlike the query-string calls.
                builder.Domain = ZALLENEXGlobal.apiUrl + "invitation/" + invitationKey + "/note";

                // The body is the note as produced by SerializeToJsonWithoutNulls, sent as UTF-8
                // application/json.
                HttpContent content = new StringContent(projectNote.SerializeToJsonWithoutNulls(), Encoding.UTF8,
                    "application/json");
                HttpResponseMessage responseMessage = WebResponseProvider.Post(builder.GetURL(), content);
                response.HandleHttpResponseMessage(responseMessage, "projectNotes");
            }
           catch (AggregateException ae)
            {
                ae.Handle(x =>
                {
                    if (x is WebException)
                    {
                        response.Status = StatusCode.NetworkError;
                        response.Message = x.Message;
                    }
                    return true;
                });
            }
            catch (JsonException je)
            {
                response.SetStatus(StatusCode.SerializationError, je.Message);
            }
            return response;
        }

        /// <summary>
        /// Posts a list of codes to a project's invitation endpoint and passes no payload name to
        /// the handler.
        /// </summary>
        public static Response<InvitationDetail> PostInvitationCodes(string projectKey, List<string> codes)
        {
            var response = new Response<InvitationDetail>();
            try
            {
                var url =
                    string.Format(
                        ZALLENEXGlobal.apiUrl + "project/{0}/invitation?passportKey={1}",
                        WebUtility.UrlEncode(projectKey),
                        WebUtility.UrlEncode(User.Instance.passportKey));

                // The anonymous object has a single property named codes, so the list is sent
                // under that name rather than as a bare array.
                HttpContent content =
                    new StringContent(new
                    {
                        codes
                    }.SerializeToJSON(), Encoding.UTF8,
                        "application/json");

                var responseMessage = WebResponseProvider.Post(url, content);
                response.HandleHttpResponseMessage(responseMessage);
            }
           catch (AggregateException ae)
            {
                ae.Handle(x =>
                {
                    if (x is WebException)
                    {
                        response.Status = StatusCode.NetworkError;
                        response.Message = x.Message;
                    }
                    return true;
                });
            }
            catch (JsonException je)
            {
                response.SetStatus(StatusCode.SerializationError, je.Message);
            }
            return response;
        }

        #endregion

        #region Patch

        /// <summary>
        /// Updates one note; the note's ProjectNoteKey selects the resource, so it must be set
        /// before calling.
        /// </summary>
        public static Response<List<ProjectNote>> PatchProjectInvitationNote(string invitationKey, ProjectNote note)
        {
            var response = new Response<List<ProjectNote>>();
            try
            {
                var builder = new URLBuilder();
                // ProjectNoteKey is appended as is; a null key yields a path that ends in note/.
                builder.Domain = ZALLENEXGlobal.apiUrl + "invitation/" + invitationKey + "/note/" + note.ProjectNoteKey;

                HttpContent content = new StringContent(note.SerializeToJsonWithoutNulls(), Encoding.UTF8,
                    "application/json");
                HttpResponseMessage responseMessage = WebResponseProvider.Patch(builder.GetURL(), content);
                response.HandleHttpResponseMessage(responseMessage, "projectNotes");
            }
            catch (AggregateException ae)
            {
                ae.Handle(x =>
                {
                    if (x is WebException)
                    {
                        response.Status = StatusCode.NetworkError;
                        response.Message = x.Message;
                    }
                    return true;
                });
            }
            catch (JsonException je)
            {
                response.SetStatus(StatusCode.SerializationError, je.Message);
            }
            return response;
        }

        /// <summary>
        /// Marks a note completed with a PATCH to its completed sub-path; only the note's
        /// ProjectNoteKey is used.
        /// </summary>
        public static Response<List<ProjectNote>> PatchProjectInvitationNoteSetAsCompleted(string invitationKey,
            ProjectNote note)
        {
            var response = new Response<List<ProjectNote>>();
            try
            {
                var builder = new URLBuilder();
                builder.Domain = ZALLENEXGlobal.apiUrl + "invitation/" + invitationKey + "/note/" + note.ProjectNoteKey +
                                 "/completed";

                // Content is null because the path alone carries the change.
                HttpResponseMessage responseMessage = WebResponseProvider.Patch(builder.GetURL(), null);
                response.HandleHttpResponseMessage(responseMessage, "projectNotes");
            }
            catch (AggregateException ae)
            {
                ae.Handle(x =>
                {
                    if (x is WebException)
                    {
                        response.Status = StatusCode.NetworkError;
                        response.Message = x.Message;
                    }
                    return true;
                });
            }
            catch (JsonException je)
            {
                response.SetStatus(StatusCode.SerializationError, je.Message);
            }
            return response;
        }

        #endregion

        #region Delete
        // Project Invitation
        
        public static Response DeleteProjectInvitationNote(string invitationKey, ProjectNote note)
        {
            // The non-generic Response gives the caller only a status and a message, with no
            // payload.
            var response = new Response();
            try
            {
                var builder = new URLBuilder();
                builder.Domain = ZALLENEXGlobal.apiUrl + "invitation/" + invitationKey + "/note/" + note.ProjectNoteKey;

                HttpResponseMessage responseMessage = WebResponseProvider.Delete(builder.GetURL());
                response.HandleHttpResponseMessage(responseMessage);
            }
            catch (AggregateException ae)
            {
                ae.Handle(x =>
                {
                    if (x is WebException)
                    {
                        response.Status = StatusCode.NetworkError;
                        response.Message = x.Message;
                    }
                    return true;
                });
            }
            catch (JsonException je)
            {
                response.SetStatus(StatusCode.SerializationError, je.Message);
            }
            return response;
        }

        #endregion

        #endregion

        #region Multiple Request Function

        #region Get Single From Multiple

        /// <summary>
        /// Lists the contacts excluded from an invitation detail.
        /// </summary>
        public static Response<List<Contact>> GetInvitationDetailExcludedContact(string invitationDetailKey)
        {
            var response = new Response<List<Contact>>();
            // The list is created up front, so a failure that occurs before the handler assigns a
            // result leaves an empty list rather than null.
            response.ResponseObject = new List<Contact>();
            try
            {
                var builder = new URLBuilder();
                builder.Domain = ZALLENEXGlobal.apiUrl + "invitationDetail/" + invitationDetailKey + "/excludedContact";

                HttpResponseMessage responseMessage = WebResponseProvider.Get(builder.GetURL());
                response.HandleHttpResponseMessage(responseMessage,"contacts");
            }
            catch (AggregateException ae)
            {
                ae.Handle(x =>
                {
                    if (x is WebException)
                        response.SetStatus(StatusCode.NetworkError, x.Message);
                    return true;
                });
            }
            catch (JsonException je)
            {
                response.SetStatus(StatusCode.SerializationError, je.Message);
            }
            catch (EmptyResponseException ee)
            {
                // Maps EmptyResponseException to its status code, as the other list reads do; the
                // method body does not throw it itself.
                response.SetStatus(StatusCode.EmptyResponseException, ee.Message);
            }
            return response;
        }

        /// <summary>
        /// Follows the same flow as GetInvitationDetailExcludedContact, but for the removedContact
        /// path.
        /// </summary>
        public static Response<List<Contact>> GetInvitationDetailRemovedContact(string invitationDetailKey)
        {
            var response = new Response<List<Contact>>();
            response.ResponseObject = new List<Contact>();
            try
            {
                var builder = new URLBuilder();
                builder.Domain = ZALLENEXGlobal.apiUrl + "invitationDetail/" + invitationDetailKey + "/removedContact";

                HttpResponseMessage responseMessage = WebResponseProvider.Get(builder.GetURL());
                response.HandleHttpResponseMessage(responseMessage, "contacts");
            }
            catch (AggregateException ae)
            {
                ae.Handle(x =>
                {
                    if (x is WebException)
                        response.SetStatus(StatusCode.NetworkError, x.Message);
                    return true;
                });
            }
            catch (JsonException je)
            {
                response.SetStatus(StatusCode.SerializationError, je.Message);
            }
            catch (EmptyResponseException ee)
            {
                response.SetStatus(StatusCode.EmptyResponseException, ee.Message);
            }
            return response;
        }
        #endregion

        /*Invitation Related */

        #region Patch

        public static Response<Invitation> PatchInvitationDetailStatus(string invitationDetailKey, string statusKey)
        {
            var response = new Response<Invitation>();
            try
            {
                // The detail key, passport key and status key are each URL-encoded into the query.
                // For example, detail d1 and status s2 give
                // invitationDetail/d1?PassportKey=...&StatusKey=s2.
                var url =
                    string.Format(
                        ZALLENEXGlobal.apiUrl + "invitationDetail/{0}?PassportKey={1}&StatusKey={2}",
                        WebUtility.UrlEncode(invitationDetailKey),
                        WebUtility.UrlEncode(User.Instance.passportKey),
                        WebUtility.UrlEncode(statusKey));

                // No body is sent; the status change is carried entirely by the query string.
                HttpResponseMessage responseMessage = WebResponseProvider.Patch(url, null);
                response.HandleHttpResponseMessage(responseMessage);
            }
            catch (AggregateException ae)
            {
                ae.Handle(x =>
                {
                    if (x is WebException)
                    {
                        response.Status = StatusCode.NetworkError;
                        response.Message = x.Message;
                    }
                    return true;
                });
            }
            catch (JsonException je)
            {
                response.SetStatus(StatusCode.SerializationError, je.Message);
            }
            return response;
        }

        /// <summary>
        /// Sends paramcomment as the invitation's comment with a PATCH.
        /// </summary>
        public static Response<Invitation> PatchInvitationComment(string invitationKey, string paramcomment)
        {
            var response = new Response<Invitation>();
            try
            {
                // Newtonsoft serializes the anonymous object to a single field. For example,
                // "late" gives {"comment":"late"}, and a null comment gives {"comment":null}.
                string body = JsonConvert.SerializeObject(new
                {
                    comment = paramcomment
                });

                var builder = new URLBuilder();
                builder.Domain = ZALLENEXGlobal.apiUrl + "invitation/" + invitationKey + "/comment";

                HttpContent content = new StringContent(body, Encoding.UTF8,
                    "application/json");

                HttpResponseMessage responseMessage = WebResponseProvider.Patch(builder.GetURL(), content);
                response.HandleHttpResponseMessage(responseMessage);
            }
            catch (AggregateException ae)
            {
                ae.Handle(x =>
                {
                    if (x is WebException)
                    {
                        response.Status = StatusCode.NetworkError;
                        response.Message = x.Message;
                    }
                    return true;
                });
            }
            catch (JsonException je)
            {
                response.SetStatus(StatusCode.SerializationError, je.Message);
            }
            return response;
        }

        /// <summary>
        /// Reads one invitation by key, with both the key and the passport key URL-encoded into the
        /// query.
        /// </summary>
        public static Response<Invitation> GetOneInvitation(string invitationKey)
        {
            var response = new Response<Invitation>();


            try
            {
                var url =
                    string.Format(
                        ZALLENEXGlobal.apiUrl + "invitation/{0}?PassportKey={1}",
                        WebUtility.UrlEncode(invitationKey),
                        WebUtility.UrlEncode(User.Instance.passportKey));

                
                var responseMessage = WebResponseProvider.Get(url);
                // There is no empty check here; a successful call returns whatever the handler
                // produced.
                response.HandleHttpResponseMessage(responseMessage);
            }
            catch (AggregateException ae)
            {
                ae.Handle(x =>
                {
                    if (x is WebException)
                        response.SetStatus(StatusCode.NetworkError, x.Message);
                    return true;
                });
            }
            catch (JsonException je)
            {
                response.SetStatus(StatusCode.SerializationError, je.Message);
            }
            return response;
        }


        /// <summary>
        /// Lists the notes of an invitation and turns an empty list on success into
        /// EmptyResponseException status.
        /// </summary>
        public static Response<List<ProjectNote>> GetProjectInvitationNotes(string invitationKey)
        {
            var response = new Response<List<ProjectNote>>();
            response.ResponseObject = new List<ProjectNote>();
            try
            {
                var builder = new URLBuilder();
                builder.Domain = ZALLENEXGlobal.apiUrl + "invitation/" + invitationKey + "/note";

                HttpResponseMessage responseMessage = WebResponseProvider.Get(builder.GetURL());
                response.HandleHttpResponseMessage(responseMessage, "projectNotes");

                // Both conditions are needed, so a failed call keeps its own status instead of
                // being overwritten as empty.
                if (response.Status == StatusCode.Successful && response.ResponseObject.Count == 0)
                    throw new EmptyResponseException();
            }
            catch (AggregateException ae)
            {
                ae.Handle(x =>
                {
                    if (x is WebException)
                        response.SetStatus(StatusCode.NetworkError, x.Message);
                    return true;
                });
            }
            catch (JsonException je)
            {
                response.SetStatus(StatusCode.SerializationError, je.Message);
            }
            catch (EmptyResponseException ee)
            {
                response.SetStatus(StatusCode.EmptyResponseException, ee.Message);
            }
            return response;
        }

        /// <summary>
        /// Lists invitation activities filtered by project and location.
        /// </summary>
        public static Response<List<ProjectInvitationActivity>> GetProjectInvitationActivities(string projectKey,
            string locationKey)
        {
            var response = new Response<List<ProjectInvitationActivity>>();
            response.ResponseObject = new List<ProjectInvitationActivity>();

            try
            {
                var builder = new URLBuilder();
                builder.Domain = ZALLENEXGlobal.apiUrl + "invitationActivity";
                // The keys go through URLBuilder.Parameters rather than concatenation; how they
                // are encoded is left to GetURL.
                builder.Parameters.Add("ProjectKey", projectKey);
                builder.Parameters.Add("LocationKey", locationKey);

                HttpResponseMessage responseMessage = WebResponseProvider.Get(builder.GetURL());

                response.HandleHttpResponseMessage(responseMessage, "projectInvitationActivities");

                // The early return limits the empty check below to successful calls.
                if (response.Status != StatusCode.Successful) return response;
                if (response.ResponseObject.Count == 0)
                    throw new EmptyResponseException();
            }
            catch (AggregateException ae)
            {
                ae.Handle(x =>
                {
                    if (x is WebException)
                        response.SetStatus(StatusCode.NetworkError, x.Message);
                    return true;
                });
            }
            catch (JsonException je)
            {
                response.SetStatus(StatusCode.SerializationError, je.Message);
            }
            catch (EmptyResponseException ee)
            {
                response.SetStatus(StatusCode.EmptyResponseException, ee.Message);
            }
            return response;
        }

        
        #endregion

        /// <summary>
        /// Deletes each contact from an invitation detail, one request at a time, and keeps going
        /// after a failure. The tuple holds the last successful Response and true if any call
        /// failed. For example, contacts A, B, C where B fails give C's response and true. An empty
        /// list, or no success at all, gives a new Response.
        /// </summary>
        public static Tuple<Response<Invitation>, bool> DeleteInvitationDetailContactBatch(string invitationDetailKey,
            List<Contact> contactList)
        {
            var error = false;
            var response = new Response<Invitation>();
            foreach (Contact c in contactList)
            {
                // A failed response is never stored, so the most recent success is kept.
                var resp = DeleteProjectInvitationDetailContact(invitationDetailKey, c.contactKey);
                if (resp.Status != StatusCode.Successful)
                {
                    error = true;
                }
                else
                    response = resp;
            }
            return Tuple.Create(response, error);
        }

        /// <summary>
        /// Removes one contact from an invitation detail; both keys are concatenated into the path
        /// without encoding.
        /// </summary>
        public static Response<Invitation> DeleteProjectInvitationDetailContact(string invitationDetailKey,
            string contactKey)
        {
            var response = new Response<Invitation>();
            try
            {
                var url = new URLBuilder();
                url.Domain = ZALLENEXGlobal.apiUrl + "invitationDetail/" + invitationDetailKey + "/contact/" +
                             contactKey;
                HttpResponseMessage responseMessage = WebResponseProvider.Delete(url.GetURL());
                response.HandleHttpResponseMessage(responseMessage);
            }
            catch (AggregateException ae)
            {
                ae.Handle(x =>
                {
                    if (x is WebException)
                    {
                        response.Status = StatusCode.NetworkError;
                        response.Message = x.Message;
                    }
                    return true;
                });
            }
            catch (JsonException je)
            {
                response.SetStatus(StatusCode.SerializationError, je.Message);
            }
            return response;
        }

        /// <summary>
        /// Adds one contact to an invitation detail with a bodiless POST to the same path that the
        /// delete uses.
        /// </summary>
        public static Response<Invitation> PostInvitationDetailContact(string invitationDetailKey, string contactKey)
        {
            var response = new Response<Invitation>();
            try
            {
                var url = new URLBuilder();
                url.Domain = ZALLENEXGlobal.apiUrl + "invitationDetail/" + invitationDetailKey + "/contact/" +
                             contactKey;
                HttpResponseMessage responseMessage = WebResponseProvider.Post(url.GetURL());
                response.HandleHttpResponseMessage(responseMessage);
            }
            catch (AggregateException ae)
            {
                ae.Handle(x =>
                {
                    if (x is WebException)
                    {
                        response.Status = StatusCode.NetworkError;
                        response.Message = x.Message;
                    }
                    return true;
                });
            }
            catch (JsonException je)
            {
                response.SetStatus(StatusCode.SerializationError, je.Message);
            }
            return response;
        }

        /// <summary>
        /// Adds contacts one by one under the same rules as DeleteInvitationDetailContactBatch: the
        /// last successful response is kept, the flag is true if any call failed, and earlier
        /// successes are not undone.
        /// </summary>
        public static Tuple<Response<Invitation>, bool> PostInvitationDetailContactBatch(string invitationDetailKey,
            List<Contact> contactList)
        {
            var error = false;
            var response = new Response<Invitation>();
            foreach (Contact c in contactList)
            {
                var resp = PostInvitationDetailContact(invitationDetailKey, c.contactKey);
                if (resp.Status != StatusCode.Successful)
                {
                    error = true;
                }
                else
                    response = resp;
            }
            return Tuple.Create(response, error);
        }

        /// <summary>
        /// Removes a contact from the invitation itself rather than from one of its details.
        /// </summary>
        public static Response<Invitation> DeleteProjectInvitationContact(string invitationKey, string contactKey)
        {
            var response = new Response<Invitation>();
            try
            {
                var url = new URLBuilder();
                url.Domain = ZALLENEXGlobal.apiUrl + "invitation/" + invitationKey + "/contact/" +
                             contactKey;
                HttpResponseMessage responseMessage = WebResponseProvider.Delete(url.GetURL());
                response.HandleHttpResponseMessage(responseMessage);
            }
            catch (AggregateException ae)
            {
                ae.Handle(x =>
                {
                    if (x is WebException)
                    {
                        response.Status = StatusCode.NetworkError;
                        response.Message = x.Message;
                    }
                    return true;
                });
            }
            catch (JsonException je)
            {
                response.SetStatus(StatusCode.SerializationError, je.Message);
            }
            return response;
        }

        /// <summary>
        /// Batch form of DeleteProjectInvitationContact; an empty list returns a new Response and
        /// false.
        /// </summary>
        public static Tuple<Response<Invitation>, bool> DeleteInvitationContactBatch(string invitationKey,
            List<Contact> contactList)
        {
            var error = false;
            var response = new Response<Invitation>();
            foreach (Contact c in contactList)
            {
                var resp = DeleteProjectInvitationContact(invitationKey, c.contactKey);
                if (resp.Status != StatusCode.Successful)
                {
                    error = true;
                }
                else
                    response = resp;
            }
            return Tuple.Create(response, error);
        }

        /// <summary>
        /// Adds a contact to the invitation with a bodiless POST.
        /// </summary>
        public static Response<Invitation> PostInvitationContact(string invitationKey, string contactKey)
        {
            var response = new Response<Invitation>();
            try
            {
                var url = new URLBuilder();
                url.Domain = ZALLENEXGlobal.apiUrl + "invitation/" + invitationKey + "/contact/" + contactKey;
                HttpResponseMessage responseMessage = WebResponseProvider.Post(url.GetURL());
                response.HandleHttpResponseMessage(responseMessage);
            }
            catch (AggregateException ae)
            {
                ae.Handle(x =>
                {
                    if (x is WebException)
                    {
                        response.Status = StatusCode.NetworkError;
                        response.Message = x.Message;
                    }
                    return true;
                });
            }
            catch (JsonException je)
            {
                response.SetStatus(StatusCode.SerializationError, je.Message);
            }
            return response;
        }

        /// <summary>
        /// Batch form of PostInvitationContact, returning the same result tuple as the other
        /// batches.
        /// </summary>
        public static Tuple<Response<Invitation>, bool> PostInvitationContactBatch(string invitationKey,
            List<Contact> contactList)
        {
            var error = false;
            var response = new Response<Invitation>();
            foreach (Contact c in contactList)
            {
                var resp = PostInvitationContact(invitationKey, c.contactKey);
                if (resp.Status != StatusCode.Successful)
                {
                    error = true;
                }
                else
                    response = resp;
            }
            return Tuple.Create(response, error);
        }

        /// <summary>
        /// Groups invitations by the codes of their details. Each detail yields an (invitation,
        /// detail) pair, the pairs are grouped by detail.code.codeKey, and each group's dictionary
        /// key is the Code object of its first pair. For example, A with details on X and Y plus B
        /// with a detail on X give X: [A, B] and Y: [A]. An invitation with two details on one code
        /// appears twice in that list, and empty input gives an empty dictionary.
        /// </summary>
        public static Dictionary<Code, List<Invitation>> OrderByCode(List<Invitation> invitations)
        {
                // Grouping uses the codeKey string, but lookups in the result go through Code's
                // own equality.
                return invitations.SelectMany(invitation => invitation.invitationDetails, (invitation, code) => new { invitation, code }).GroupBy(c => c.code.code.codeKey).ToDictionary(g => g.First().code.code, g => g.Select(c => c.invitation).ToList());
        }

        #endregion
    }
}
