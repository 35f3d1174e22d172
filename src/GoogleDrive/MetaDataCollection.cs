/*
 * A plain list of MetaData records, the form that GoogleDriveItemCollection.LoadFromMetaData
 * consumes.
 */
using System.Collections.Generic;

namespace QuariBex.GoogleDrive
{
	public class MetaDataCollection : List<MetaData>
	{
	}
}
