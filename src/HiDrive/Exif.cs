using System;
using System.Runtime.Serialization;

namespace QuariBex.HiDrive
{
    /// <summary>
    /// Represents exif data stored with an item.
    /// 
    /// Revision:   1.2.4.5
    ///  - Created From HiDrive
    /// </summary>
    [Serializable]
    [DataContract]
    public class Exif : HiDriveResource
    {
        /// <summary>
        /// Gets or sets ResolutionUnit.
        /// </summary>
        [DataMember(Name = "ResolutionUnit")]
        public int ResolutionUnit { get; set; }

        /// <summary>
        /// Gets or sets ImageHeight.
        /// </summary>
        [DataMember(Name = "ImageHeight")]
        public int ImageHeight { get; set; }

        /// <summary>
        /// Gets or sets XResolution.
        /// </summary>
        [DataMember(Name = "XResolution")]
        public double? XResolution { get; set; }

        /// <summary>
        /// Gets or sets ImageWidth.
        /// </summary>
        [DataMember(Name = "ImageWidth")]
        public int ImageWidth { get; set; }

        /// <summary>
        /// Gets or sets BitsPerSample.
        /// </summary>
        [DataMember(Name = "BitsPerSample")]
        public int BitsPerSample { get; set; }

        /// <summary>
        /// Gets or sets YResolution.
        /// </summary>
        [DataMember(Name = "YResolution")]
        public double? YResolution { get; set; }

        /// <summary>
        /// Gets or sets ExifImageWidth.
        /// </summary>
        [DataMember(Name = "ExifImageWidth")]
        public int? ExifImageWidth { get; set; }

        /// <summary>
        /// Gets or sets ExposureTime.
        /// </summary>
        [DataMember(Name = "ExposureTime")]
        public double? ExposureTime { get; set; }

        /// <summary>
        /// Gets or sets Model.
        /// </summary>
        [DataMember(Name = "Model")]
        public string Model { get; set; }

        /// <summary>
        /// Gets or sets ExifImageHeight.
        /// </summary>
        [DataMember(Name = "ExifImageHeight")]
        public int? ExifImageHeight { get; set; }

        /// <summary>
        /// Gets or sets Aperture.
        /// </summary>
        [DataMember(Name = "Aperture")]
        public double? Aperture { get; set; }

        /// <summary>
        /// Gets or sets ISO.
        /// </summary>
        [DataMember(Name = "ISO")]
        public int? ISO { get; set; }

        /// <summary>
        /// Gets or sets Orientation.
        /// </summary>
        [DataMember(Name = "Orientation")]
        public int? Orientation { get; set; }

        /// <summary>
        /// Gets or sets FocalLength.
        /// </summary>
        [DataMember(Name = "FocalLength")]
        public double? FocalLength { get; set; }

        /// <summary>
        /// Gets or sets Make.
        /// </summary>
        [DataMember(Name = "Make")]
        public string Make { get; set; }

        /// <summary>
        /// Gets or sets DateTimeOriginal.
        /// </summary>
        [DataMember(Name = "DateTimeOriginal")]
        public string DateTimeOriginal { get; set; }
    }
}
