/*
 * Exception type for cylinder balance errors, carrying only a message.
 */
using System;

namespace CylinderBalance
{
	public class CylinderBalanceException : Exception
	{
		public CylinderBalanceException(string message)
			:
			base(message)
		{
		}
	}
}
