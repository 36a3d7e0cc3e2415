/*
 * A fixed hazard sprite in world space that kills any melling touching it, using its configured
 * death type.
 */
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Mellings{
	public class Hazard : ICollisionObject {
		UnanimatedSprite sprite;
		DeathBy hazardType;
		System.Drawing.Rectangle rect;

		public Hazard(Device device, string fileName, System.Drawing.Size size, Vector2 location, DeathBy hazardType) {
			this.hazardType = hazardType;
			this.sprite = new UnanimatedSprite(fileName, device, size, ModelManager.Singleton.WorldTransform);
			this.sprite.Location = location;
			ModelManager.Singleton.AddSprites(true, this.sprite);
			// The collision rectangle is read once here, so later changes to the sprite do not
			// move it.
			this.rect = this.sprite.Rectangle;
		}

		#region ICollision Members

		public System.Drawing.Rectangle CollisionRect {
			get { return this.rect; }
		}

		public void HandleCollision(Melling melling, MovedEventArgs e, out bool collFound) {
			melling.Die(this.hazardType);
			collFound = false;
		}
		#endregion
	}
}
