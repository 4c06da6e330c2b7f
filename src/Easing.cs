using System;

public enum EasingType
{
	none,
	easeIn,
	easeOut,
	easeInOut,
	easeInOutMild
}

/// <summary>
/// Maps a linear 0..1 fraction onto an eased 0..1 fraction. CameraLayer picks the instance that
/// matches an EasingType; EasingType.none means the plain fraction.
/// </summary>
public class EasingFunction
{
	/// <summary>Starts slow, ends fast (quadratic).</summary>
	public static readonly EasingFunction easeIn = new EasingFunction(t => t * t);

	/// <summary>Starts fast, ends slow (quadratic).</summary>
	public static readonly EasingFunction easeOut = new EasingFunction(t => 1f - (1f - t) * (1f - t));

	/// <summary>Slow at both ends, fast in the middle (quadratic halves).</summary>
	public static readonly EasingFunction easeInOut = new EasingFunction(t => t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t));

	/// <summary>Half way between linear and easeInOut.</summary>
	public static readonly EasingFunction easeInOutMild = new EasingFunction(t => 0.5f * (t + easeInOut.Ease(t)));

	private readonly Func<float, float> function;

	private EasingFunction(Func<float, float> function)
	{
		this.function = function;
	}

	public float Ease(float t)
	{
		return function(t);
	}
}
