using System;
using System.Security.Cryptography;

namespace Branonor.SpiraTest.AddOns.AlmOctaneImporter
{
	/// <summary>
	/// Helper functions used by the import
	/// </summary>
	public static class Utils
	{
		/// <summary>
		/// The Spira artifact types that Octane items are imported as
		/// </summary>
		public enum ArtifactType
		{
			Requirement,
			TestCase,
			TestRun,
			Incident,
			Task
		}

		/// <summary>
		/// Generates a random password for the users created in Spira
		/// </summary>
		/// <returns>The new password</returns>
		public static string GeneratePassword()
		{
			byte[] bytes = new byte[12];
			using (RandomNumberGenerator generator = RandomNumberGenerator.Create())
			{
				generator.GetBytes(bytes);
			}
			//Add a symbol and a digit so that it meets the usual password rules
			return Convert.ToBase64String(bytes) + "!1";
		}

		/// <summary>
		/// Converts the name of an Octane run status to the matching Spira execution status id
		/// </summary>
		/// <param name="octaneStatus">The Octane status name (e.g. Passed)</param>
		/// <returns>The Spira execution status id</returns>
		public static int ConvertExecutionStatus(string octaneStatus)
		{
			switch ((octaneStatus ?? "").ToLowerInvariant())
			{
				case "passed":
					return 2;	//Passed
				case "failed":
					return 1;	//Failed
				case "blocked":
					return 5;	//Blocked
				case "skipped":
					return 4;	//N/A
				default:
					return 3;	//Not Run
			}
		}
	}
}
