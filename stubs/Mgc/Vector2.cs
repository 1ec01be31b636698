// Stand-in for the outside Mgc geometry library, which no package registry serves: only the
// members that Morph calls, written from those callers.
namespace Mgc
{
	public class Vector2
	{
		public double x;
		public double y;
	}
}
