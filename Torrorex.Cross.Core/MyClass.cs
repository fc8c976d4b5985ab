/*
 * Declares an empty class whose parameterless constructor does nothing.
 */
namespace Torrorex.Cross.Core
{
	public class MyClass
	{
		public MyClass ()
		{
		}
	}
}
