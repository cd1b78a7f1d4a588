using System;
using System.Security.Cryptography;

namespace VelsaVel.AddUser
{
	internal static class PasswordUtility
	{
		// Increasing this number decreases the probability of password collisions, if only marginally.
		private const int RESULT_CHARACTER_COUNT = 10;

		private static readonly RandomNumberGenerator _rng = RandomNumberGenerator.Create();

		/// <summary>Returns a random password that only contains alphanumeric characters, leaving out some letters that are easily confused.</summary>
		/// <remarks>Password entropy: log_2( Available characters ^ RESULT_CHARACTER_COUNT ) == 56.44 bits</remarks>
		public static String GetRandomPassword()
		{
			// 50 characters; changing this set changes the entropy figure above.
			const String chars = "abcdefghjkmnpqrstwyzABCDEFGHJKLMNPQRTWXY0123456789";

			Byte[] rngData = new Byte[ RESULT_CHARACTER_COUNT ];
			// The generator is one shared static instance, so calls are serialized.
			lock( _rng  ) _rng.GetBytes( rngData );

			Char[] sResult = new Char[ RESULT_CHARACTER_COUNT ];
			for( Int32 iResult = 0; iResult < RESULT_CHARACTER_COUNT; iResult++ )
			{
				// Each byte picks one character, e.g. byte 123 gives index 23, which is 'D'.
				sResult[ iResult ] = chars[ rngData[ iResult ] % chars.Length ];
			}

			return new String( sResult );
		}
	}
}
