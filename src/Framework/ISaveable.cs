/*
 * Declares no members, so implementing it adds nothing to call.
 */
using System;

namespace Framework
{
	public interface ISaveable
	{
	}
}
