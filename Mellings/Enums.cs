namespace Mellings
{
	/// <summary>
	/// Directions a sprite moves in; Right, the first, is a new sprite's X direction.
	/// </summary>
	public enum MoveDirection { Right, Left, Up, Down, None, Undefined }

	/// <summary>
	/// How a melling left play.
	/// </summary>
	public enum DeathBy { Undefined, Falling, Offscreen, ToWalker, Explosion, Fire }

	/// <summary>
	/// The skills; Walker, the first, is no skill.
	/// </summary>
	public enum LemmingType { Walker, Digger, Plower, Floater, Builder, Stopper, Ovater, Ocra, Exploder, Climber, Flame, None }

	/// <summary>
	/// What a pixel of the collision map lets through.
	/// </summary>
	public enum CollisionValue { AllowAll, AllowNone, AllowLeft, AllowRight }

	/// <summary>
	/// The game states, in the order of the comment in LevelHandler.
	/// </summary>
	public enum GameState { SplashScreen, Intro, MidLevel, EndStats, Conclusion }

	public enum Cursors { Active, Inactive }

	/// <summary>
	/// Particle effects of an animation step.
	/// </summary>
	public enum ParticleEffects { None, Splash }
}
