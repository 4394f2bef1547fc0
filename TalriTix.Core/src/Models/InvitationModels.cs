/*
 * Models for a project's invitations as the backend returns them. Each Invitation names an invited
 * company location and holds one InvitationDetail per code, with that detail's status and its
 * invited contacts. Project notes and invitation activity entries sit alongside them.
 */
using System;
using System.Collections.Generic;

namespace TalriTix.Core
{
    public class Invitation
    {
        public string invitationKey { get; set; }
        public string comment { get; set; }
        public CompanyLocationDetails location { get; set; }
        public List<InvitationDetail> invitationDetails { get; set; }
    }

    public class InvitationDetail
    {
        public string invitationDetailKey { get; set; }
        public Code code { get; set; }
        public InvitationStatus invitationStatus { get; set; }
        public List<Contact> invitedContacts { get; set; }
        public DateTime? InvitedOn { get; set; }
        public DateTime? UpdatedOn { get; set; }
    }

    public class InvitationStatus
    {
        public string invitationStatusKey { get; set; }
        public string name { get; set; }
        // The statuses this one may be changed to.
        public List<string> InvitationStatusEnable { get; set; }
    }

    public class ProjectNote
    {
        public string ProjectNoteKey { get; set; }
        public string Note { get; set; }
        public DateTime? FollowUpDate { get; set; }
        public DateTime? CompletedDate { get; set; }
        public User User { get; set; }
        public Contact Contact { get; set; }
        /// <summary>
        /// Unlike InternalOffice.selected, Selected has no JsonIgnore, so it is part of the note's
        /// JSON.
        /// </summary>
        public bool Selected { get; set; }
    }

    public class ProjectInvitationActivity
    {
        public string invitationKey { get; set; }
        public string codeKey { get; set; }
        public string activity { get; set; }
        public DateTime? date { get; set; }
    }
}
