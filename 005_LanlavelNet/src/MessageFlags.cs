/*
 * Message bit flags; each value uses a separate bit, so several can combine.
 */
using System;
namespace Lanlavel.Net
{
	[Serializable]
	[Flags]
	public enum MessageFlags
	{
		DataIsSerializedException = 0x1,
		DataIsReply = 0x2,
		HasContext = 0x4
	}
}
