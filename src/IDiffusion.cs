using UnityEngine;

/// <summary>
/// Gives a diffusion power and recomputes it for each target from the old value.
/// </summary>
public interface IDiffusion {
	float getDiffusionPower();
	float updateDiffusionPower(Chessman target, float oldPower);
}
