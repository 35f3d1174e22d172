/*
 * Data contract for one size of an image in a cloud-drive reply: its dimensions, download URL and
 * type. The type travels in JSON as the string ImageTypeString, and ImageType converts between
 * that string and the ImageType enum.
 */
using System;
using System.Security.Cryptography;
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization;

namespace QuariBex.SkyDrive
{
    /// <summary>
    /// The size and type of image.
    /// </summary>
    [DataContract, Serializable]
    public sealed class Image : SkyDriveResource
    {
        /// <summary>
        /// Gets the height.
        /// </summary>
        [DataMember(Name = "height")]
        public int Height { get; set; }
        /// <summary>
        /// Gets the width.
        /// </summary>
        [DataMember(Name = "width")]
        public int Width { get; set; }
        /// <summary>
        /// Gets the URL where the image can be downloaded from.
        /// </summary>
        [DataMember(Name = "source")]
        public String Source { get; set; }

        [DataMember(Name = "type")]
        public string ImageTypeString { get; set; }

        /// <summary>
        /// Returns Unknown when the string is null or empty. Otherwise TryParse matches member
        /// names ignoring case, and on no match it writes default(ImageType) into type. The setter
        /// stores the lower-cased member name, which the getter parses back to the same member.
        /// </summary>
        public ImageType ImageType
        {
            get
            {
                ImageType type = ImageType.Unknown;
                if (String.IsNullOrEmpty(ImageTypeString))
                {
                    return type;
                }

                Enum.TryParse<ImageType>(ImageTypeString, true, out type);

                return type;
            }
            set
            {
                ImageTypeString = value.ToString().ToLower();
            }
        }
    }
    /// <summary>
    /// Typed collection of Image entries.
    /// </summary>
    public class ImageCollection : SkyDriveCollectionBase<Image>
    {
    }
}
