/*
 * Carries the source and target paths of a Dropbox move request; the DataMember names serialize
 * them under the keys from_path and to_path.
 */
using System;

using System.Runtime.Serialization;

namespace QuariBex.Dropbox {
	[Serializable]
	[DataContract]
	public class MoveParam : DropboxResource {
		[DataMember(Name = "from_path")]
		public string SourcePath { get; set; }
		[DataMember(Name = "to_path")]
		public string TargetPath { get; set; }

		public MoveParam(string strSource, string strTarget) {
			SourcePath = strSource;
			TargetPath = strTarget;
		}
	}
}
