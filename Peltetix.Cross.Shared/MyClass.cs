/*
 * An empty class with only a parameterless constructor; it holds no state or behavior.
 */
namespace Peltetix.Cross.Shared
{
	public class MyClass
	{
		public MyClass()
		{
		}
	}
}
