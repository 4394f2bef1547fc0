using System.Collections.Generic;
using TalriTix.Core.Providers;
using TalriTix.Core.ViewModels.Common;

namespace TalriTix.Core
{
    public static class CommunicationDA
    {
        /// <summary>
        /// The last communication sent for the project; a project that has none answers NotFound (404).
        /// </summary>
        public static Response<CommunicationDetails> GetLastProjectCommunicationDetails(string projectKey, string resultType)
        {
            // The answer is a single CommunicationDetails, not a list, so no member key is passed.
            return DACall.Send(() => WebResponseProvider.Get(DACall.Url("project/{0}/communication/last?PassportKey={1}&ResultType={2}", projectKey, User.Instance.passportKey, resultType)), null, new Response<CommunicationDetails>());
        }

        /// <summary>
        /// Sends the communication to the recipients: each location is invited for its codes.
        /// </summary>
        public static Response<CommunicationDetails> PostProjectCommunication(string projectKey, CommunicationDetails communicationDetails, List<CommunicationRecipients> recipients)
        {
            // The JSON member names come from the local variable names, so renaming these locals
            // changes the request body.
            var body = new { communicationDetails, recipients };
            return DACall.Send(() => WebResponseProvider.Post(DACall.Url("project/{0}/communication?PassportKey={1}", projectKey, User.Instance.passportKey), DACall.Json(body)), null, new Response<CommunicationDetails>());
        }
    }
}
