using Mellings;
using Xunit;

public class CollisionMapTests
{
	[Fact]
	public void EachValueReadsBackAndTheEdgesAreOpen()
	{
		MultiBitArray map = new MultiBitArray(10, 20);
		foreach (CollisionValue v in new[] { CollisionValue.AllowNone, CollisionValue.AllowLeft, CollisionValue.AllowRight, CollisionValue.AllowAll })
		{
			map[3, 5] = v;
			Assert.Equal(v, map[3, 5]);
		}
		map[9, 19] = CollisionValue.AllowNone;
		map[10, 19] = CollisionValue.AllowNone;
		map[-1, 0] = CollisionValue.AllowNone;
		map[0, 20] = CollisionValue.AllowNone;
		Assert.Equal(CollisionValue.AllowNone, map[9, 19]);
		Assert.Equal(CollisionValue.AllowAll, map[10, 19]);
		Assert.Equal(CollisionValue.AllowAll, map[-1, 0]);
		Assert.Equal(CollisionValue.AllowAll, map[0, 20]);
		Assert.Equal(CollisionValue.AllowAll, map[1, 0]);
	}
}
