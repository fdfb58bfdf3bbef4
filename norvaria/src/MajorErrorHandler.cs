using System;

namespace norvaria
{
	/// <summary>
	/// Where errors the program cannot get past end up: logged, then shown to the user with what
	/// the program was doing at the time.
	/// </summary>
	public class MajorErrorHandler
	{
		public static void happened(string inDoingWhat, Exception inException)
		{
			Logger.log("Major error while " + inDoingWhat + ": " + inException.ToString());
			AlertForm.show("NorvaRia ran into a problem while " + inDoingWhat + ".\n\n" + inException.Message);
		}
	}
}
