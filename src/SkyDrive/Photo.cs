using System;
using System.Runtime.Serialization;

namespace QuariBex.SkyDrive
{
    /// <summary>
    /// Object of photo file. File extension are 'jpg', 'jpeg', 'jpe', 'bmp', 'dib', 'png', 'gif', 'tif' and 'tiff'.
    /// </summary>
    [Serializable]
    [DataContract]
    public class Photo : FileObject
    {
        /// <summary>
        /// Number of tags this photo has.
        /// </summary>
        [DataMember(Name = "tags_count")]
        public int? TagsCount { get; set; }

        /// <summary>
        /// A value indicating whether tagging is enabled for the photo.
        /// </summary>
        [DataMember(Name = "tags_enabled")]
        public bool? TagsEnabled { get; set; }

        /// <summary>
        /// A link to a 96x96 pixel thumbnail-sized representation of the image.
        /// </summary>
        [DataMember(Name = "picture")]
        public string Picture { get; set; }

        /// <summary>
        /// List of image variations avaliable through links.
        /// </summary>
        [DataMember(Name = "images")]
        public ImageCollection Images { get; set; }

        /// <summary>
        /// The date the photo was taken.
        /// </summary>
        [DataMember(Name = "when_taken")]
        public string WhenTaken { get; set; }

        /// <summary>
        /// Height of photo.
        /// </summary>
        [DataMember(Name = "height")]
        public int? Height { get; set; }

        /// <summary>
        /// Width of photo.
        /// </summary>
        [DataMember(Name = "width")]
        public int? Width { get; set; }

        /// <summary>
        /// Location of the photo.
        /// </summary>
        [DataMember(Name = "location")]
        public Location Location { get; set; }

        /// <summary>
        /// The camera make used to take the photo.
        /// </summary>
        [DataMember(Name = "camera_make")]
        public string CameraMake { get; set; }

        /// <summary>
        /// The camera model used to take the photo.
        /// </summary>
        [DataMember(Name = "camera_model")]
        public string CameraModel { get; set; }

        /// <summary>
        /// The focal ratio used to take the photo.
        /// </summary>
        [DataMember(Name = "focal_ratio")]
        public double? FocalRatio { get; set; }

        /// <summary>
        /// The focal length used to take the photo.
        /// </summary>
        [DataMember(Name = "focal_length")]
        public double? FocalLength { get; set; }

        /// <summary>
        /// The exposure-time numerator used to take the photo.
        /// </summary>
        [DataMember(Name = "exposure_numerator")]
        public double? ExposureNumerator { get; set; }

        /// <summary>
        /// The exposure-time denominator used to take the photo, if any.
        /// </summary>
        [DataMember(Name = "exposure_denominator")]
        public double? ExposureDenominator { get; set; }
    }
}
