/*
 * Message kinds, numbered from 1; Screenshot is the only one.
 */
namespace TelriTra
{
	enum eMessageType
	{
		Screenshot = 1
	}
}
