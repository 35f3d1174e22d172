/*
 * Data contract for a photo's camera data. The capture time stays unparsed text, and exposure
 * comes as a separate numerator and denominator, so a time such as 1/250 arrives as 1 and 250.
 * Every numeric member is nullable.
 */
using System;
using System.Runtime.Serialization;

namespace QuariBex.OneDrive
{
	[DataContract]
	[Serializable]
	public sealed class Photo : OneDriveResource
	{
		[DataMember(Name = "takenDateTime")]
		public string TakenDateTime { get; set; }

		[DataMember(Name = "cameraMake")]
		public string CameraMake { get; set; }

		[DataMember(Name = "cameraModel")]
		public string CameraModel { get; set; }

		[DataMember(Name = "fNumber")]
		public double? FNumber { get; set; }

		/// <summary>
		/// The exposure time is not computed here; callers divide numerator by denominator.
		/// </summary>
		[DataMember(Name = "exposureDenominator")]
		public double? ExposureDenominator { get; set; }

		[DataMember(Name = "exposureNumerator")]
		public double? ExposureNumerator { get; set; }

		[DataMember(Name = "focalLength")]
		public double? FocalLength { get; set; }

		[DataMember(Name = "iso")]
		public long? Iso { get; set; }
	}
}
