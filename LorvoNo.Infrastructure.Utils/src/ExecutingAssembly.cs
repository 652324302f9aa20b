/*
 * Its string form is the full name of the assembly holding this class.
 */
using System.Reflection;

namespace LorvoNo.Infrastructure.Utils
{
	public class ExecutingAssembly
	{
		public ExecutingAssembly()
		{
		}

		public override string ToString()
		{
			return Assembly.GetExecutingAssembly().FullName;
		}
	}
}
