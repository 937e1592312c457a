/*
 * Implements the resumed-transfer handler interface with no behavior: the lifetime property always
 * reads zero and discards writes, lookups always return null, and the other methods do nothing.
 */
namespace App.FileTransfer
{
	internal class ResumedFileHandler : IResumedFileHandler
	{
		public int TTL4ResumedFileItem
		{
			get
			{
				return 0;
			}
			set
			{
			}
		}

		public void Initialize(ESBasic.Loggers.IAgileLogger agileLogger)
		{
		}

		public void RemoveResumedItem(ESPlus.FileTransceiver.ResumedProjectItem resumedProjectItem)
		{
		}

		public ESPlus.FileTransceiver.ResumedProjectItem FindResumedItem(ESPlus.FileTransceiver.TransferingProject transferingProject)
		{
			return null;
		}

		public void UpdateResumedItem(ESPlus.FileTransceiver.ResumedProjectItem resumedProjectItem, bool flag)
		{
		}
	}
}
