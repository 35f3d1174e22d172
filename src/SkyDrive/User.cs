using System;
using System.Runtime.Serialization;

namespace QuariBex.SkyDrive
{
    /// <summary>
    /// User information.
    /// </summary>
    [Serializable]
    [DataContract]
    public class User : UserBase
    {
        /// <summary>
        /// The user's first name.
        /// </summary>
        [DataMember(Name = "first_name")]
        public string FirstName { get; set; }

        /// <summary>
        /// The user's last name.
        /// </summary>
        [DataMember(Name = "last_name")]
        public string LastName { get; set; }

        /// <summary>
        /// A link to the user's profile.
        /// </summary>
        [DataMember(Name = "link")]
        public string Link { get; set; }

        /// <summary>
        /// The day of the month the user was born.
        /// </summary>
        [DataMember(Name = "birth_day")]
        public int? BirthDay { get; set; }

        /// <summary>
        /// The month the user was born.
        /// </summary>
        [DataMember(Name = "birth_month")]
        public int? BirthMonth { get; set; }

        /// <summary>
        /// The year the user was born.
        /// </summary>
        [DataMember(Name = "birth_year")]
        public int? BirthYear { get; set; }

        /// <summary>
        /// Work information of the user.
        /// </summary>
        [DataMember(Name = "work")]
        public WorkCollection Work { get; set; }

        /// <summary>
        /// Email object. If the user has multiple emails with the authentication provider, ONLY the primary email will be returned.
        /// </summary>
        [DataMember(Name = "emails")]
        public Email Emails { get; set; }

        /// <summary>
        /// Address object.
        /// </summary>
        [DataMember(Name = "addresses")]
        public Addresses Addresses { get; set; }

        /// <summary>
        /// Phone information.
        /// </summary>
        [DataMember(Name = "phones")]
        public Phones Phones { get; set; }

        /// <summary>
        /// The language and country code of the user. The language is a lowercase, two-letter language code as defined in ISO 639-1, 
        /// and the country is an uppercase, two-letter country code as defined in ISO 3166. 
        /// The two values are separated with a hyphen (-). For example, es-ES.
        /// </summary>
        [DataMember(Name = "locale")]
        public string Locale { get; set; }

        /// <summary>
        /// Timestamp of when the user most recently updated their authentication provider info, in ISO 8601 format in UTC. 
        /// For example, 2012-10-02T17:04:12+0000.
        /// </summary>
        [DataMember(Name = "updated_time")]
        public string UpdatedTime { get; set; }

        /// <summary>
        /// Not a data member, so it is never filled from the profile JSON and must be set by the
        /// caller.
        /// </summary>
        public Permission Permission { get; set; }

        /// <summary>
        /// Not serialized with the user; holds the per-scope grants that Permission flags can be
        /// built from.
        /// </summary>
        public PermissionObject PermissionObjects { get; set; }

        private DriveInfo _driveInfo;

        public DriveInfo DriveInfo
        {
            get
            {
                // The quota is fetched only on first read and cached; later reads reuse it until
                // the setter replaces it.
                _driveInfo = _driveInfo ?? ReadDriveInfo();
                return _driveInfo;
            }
            // Setting null makes the next read fetch the quota again.
            set { _driveInfo = value; }
        }

        public void ReadPermissions()
        {
        }

        /// <summary>
        /// Always calls the service and overwrites the cache. Parent must be a SkyDrive, otherwise
        /// the cast throws.
        /// </summary>
        public DriveInfo ReadDriveInfo()
        {
            // The quota is requested for the signed-in account rather than by this user's id.
            _driveInfo = ((SkyDrive) Parent).GetQuota("me");
            return _driveInfo;
        }
    }
}
