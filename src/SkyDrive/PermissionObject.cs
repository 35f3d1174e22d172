/*
 * Reads a JSON object of per-scope flags, one nullable integer per "wl.*" key, and folds them into
 * a single Permission value. Deserialization fills the properties, and the Permission getter then
 * recomputes the combined mask from their current values on every read. Nothing is cached, so
 * setting a flag property afterwards changes what Permission returns. Beyond these flags and the
 * derived mask it adds nothing to SkyDriveResource.
 */
using System;
using System.Runtime.Serialization;

namespace QuariBex.SkyDrive
{
    /// <summary>
    /// Permission mask which user granted to this app. Permission mask is defined by unit which only one scope
    /// granted.  
    /// </summary>
    [Serializable]
    [DataContract]
    public class PermissionObject : SkyDriveResource
    {
        /// <summary>
        /// Each flag is int?, so a key missing from the JSON stays null; only the exact value 1
        /// counts as granted in Permission, so null, 0 or 2 all contribute nothing.
        /// </summary>
        [DataMember(Name = "wl.birthday")]
        public int? BirthDay { get; set; }

        [DataMember(Name = "wl.calendars")]
        public int? Calendars { get; set; }

        [DataMember(Name = "wl.calendars_update")]
        public int? CalendarsUpdate { get; set; }

        [DataMember(Name = "wl.contacts_birthday")]
        public int? ContactsBirthDay { get; set; }

        [DataMember(Name = "wl.contacts_create")]
        public int? ContactsCreate { get; set; }

        [DataMember(Name = "wl.contacts_calendars")]
        public int? ContactsCalendars { get; set; }

        [DataMember(Name = "wl.contacts_photos")]
        public int? ContactsPhotos { get; set; }

        [DataMember(Name = "wl.contacts_skydrive")]
        public int? ContactsSkydrive { get; set; }

        [DataMember(Name = "wl.emails")]
        public int? Emails { get; set; }

        [DataMember(Name = "wl.events_create")]
        public int? EventsCreate { get; set; }

        [DataMember(Name = "wl.imap")]
        public int? IMap { get; set; }

        [DataMember(Name = "wl.phone_numbers")]
        public int? PhoneNumbers { get; set; }

        [DataMember(Name = "wl.photos")]
        public int? Photos { get; set; }

        [DataMember(Name = "wl.postal_addresses")]
        public int? PostalAddresses { get; set; }

        [DataMember(Name = "wl.share")]
        public int? Share { get; set; }

        /// <summary>
        /// The JSON keys wl.skydrive and wl.skydrive_update bind to OneDrive and OneDriveUpdate,
        /// which feed Permission.OneDrive and Permission.OneDriveUpdate.
        /// </summary>
        [DataMember(Name = "wl.skydrive")]
        public int? OneDrive { get; set; }

        [DataMember(Name = "wl.skydrive_update")]
        public int? OneDriveUpdate { get; set; }

        [DataMember(Name = "wl.work_profile")]
        public int? WorkProfile { get; set; }

        /// <summary>
        /// convert </summary>
        public Permission Permission
        {
            get
            {
                // Each term compares a lifted int? with 1, which is false for null, and yields its
                // enum member or 0; OR-ing all eighteen terms builds the mask. Example: BirthDay =
                // 1, Emails = 1, Share = null and the rest null gives Permission.BirthDay |
                // Permission.Emails, while all-null input gives 0.
                return
                    (BirthDay == 1 ? Permission.BirthDay : 0) |
                    (Calendars == 1 ? Permission.Calendars : 0) |
                    (CalendarsUpdate == 1 ? Permission.CalendarsUpdate : 0) |
                    (ContactsBirthDay == 1 ? Permission.ContactsBirthDay : 0) |
                    (ContactsCreate == 1 ? Permission.ContactsCreate : 0) |
                    (ContactsCalendars == 1 ? Permission.ContactsCalendars : 0) |
                    (ContactsPhotos == 1 ? Permission.ContactsPhotos : 0) |
                    (ContactsSkydrive == 1 ? Permission.ContactsSkydrive : 0) |
                    (Emails == 1 ? Permission.Emails : 0) |
                    (EventsCreate == 1 ? Permission.EventsCreate : 0) |
                    (IMap == 1 ? Permission.IMap : 0) |
                    (PhoneNumbers == 1 ? Permission.PhoneNumbers : 0) |
                    (Photos == 1 ? Permission.Photos : 0) |
                    (PostalAddresses == 1 ? Permission.PostalAddresses : 0) |
                    (Share == 1 ? Permission.Share : 0) |
                    (OneDrive == 1 ? Permission.OneDrive : 0) |
                    (OneDriveUpdate == 1 ? Permission.OneDriveUpdate : 0) |
                    (WorkProfile == 1 ? Permission.WorkProfile : 0);
            }
        }
    }
}
