/*
 * Image dimensions, source and type. The type travels as a string, and ImageType converts between
 * that string and the enum.
 */
using System;
using System.Runtime.Serialization;

namespace QuariBex.SkyDrive
{
    [Serializable]
    [DataContract]
    public sealed class Image : SkyDriveResource
    {
        [DataMember(Name = "height")]
        public int Height { get; set; }

        [DataMember(Name = "width")]
        public int Width { get; set; }

        [DataMember(Name = "source")]
        public string Source { get; set; }

        [DataMember(Name = "type")]
        public string ImageTypeString { get; set; }

        public ImageType ImageType
        {
            get
            {
                // A null or empty string returns Unknown without parsing. Parsing ignores case, so
                // the lowercase text written by the setter matches an enum name in any casing.
                var imageType = ImageType.Unknown;
                if (string.IsNullOrEmpty(ImageTypeString)) return imageType;
                Enum.TryParse(ImageTypeString, true, out imageType);
                return imageType;
            }
            // The setter stores the enum name in lowercase, which the getter reads back because
            // its parsing ignores case.
            set { ImageTypeString = value.ToString().ToLower(); }
        }
    }
}
