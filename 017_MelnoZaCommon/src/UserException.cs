/*
 * Two exception types; a catch for UserException also catches UserStopException.
 */
using System;
namespace MelnoZa.Common
{
	public class UserException : Exception
	{
		public UserException ()
		{
		}
	}
	
	public class UserStopException : UserException
	{
		public UserStopException ()
		{
		}
	}
}
